// Stand-in for the Facebook SDK's FBResult and FacebookDelegate: a reply's text and its error (null on success).
public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

public delegate void FacebookDelegate(FBResult result);
