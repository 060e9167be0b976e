// Stand-in for the state-machine plug-in's (PlayMaker) action attributes, read by its editor only.
using System;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// Only three hints exist here, while PlayMaker's UIHint has many more.
	/// </summary>
	public enum UIHint { Description, Variable, Comment }

	[AttributeUsage(AttributeTargets.Class)]
	public class ActionCategoryAttribute : Attribute
	{
		public string Category;
		public ActionCategoryAttribute(string category) { Category = category; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public class TooltipAttribute : Attribute
	{
		public string Text;
		public TooltipAttribute(string text) { Text = text; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class UIHintAttribute : Attribute
	{
		public UIHint Hint;
		public UIHintAttribute(UIHint hint) { Hint = hint; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class ActionSectionAttribute : Attribute
	{
		public string Section;
		public ActionSectionAttribute(string section) { Section = section; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RequiredFieldAttribute : Attribute
	{
	}

	// Both [CheckForComponent(..)] and [CheckForComponentAttribute(..)] resolve to this one class.
	[AttributeUsage(AttributeTargets.Field)]
	public class CheckForComponentAttribute : Attribute
	{
		public Type Type;
		public CheckForComponentAttribute(Type type) { Type = type; }
	}
}
