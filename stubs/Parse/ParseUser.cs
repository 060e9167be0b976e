// Stand-in for the Parse client's ParseUser: the signed-in player's user record.
namespace Parse
{
	public class ParseUser : ParseObject
	{
		public ParseUser() : base("_User") { }

		public static ParseUser CurrentUser { get; internal set; }
	}
}
