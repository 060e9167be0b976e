// Stand-in for the state-machine plug-in's (PlayMaker) extension namespace, which the actions import but do not use.
namespace HutongGames.Extensions
{
	// A namespace exists for a referencing project only through a type in it.
	public static class ExtensionMethods
	{
	}
}
