// Stand-in for the Parse client's ParseACL: the access list giving a record to its owner (kept, not enforced).
namespace Parse
{
	public class ParseACL
	{
		public ParseACL(ParseUser owner)
		{
			Owner = owner;
		}

		public ParseUser Owner { get; private set; }
	}
}
