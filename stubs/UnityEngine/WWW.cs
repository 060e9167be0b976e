// Stand-in for the Unity engine's WWW download: there is no network, so only the social account's picture URL is answered (by the Facebook stand-in).
namespace UnityEngine
{
	public class WWW
	{
		public readonly string url;
		public readonly Texture2D texture;
		public readonly string error;

		public WWW(string url)
		{
			this.url = url;
			texture = FB.PictureFor(url);
			if (texture == null) error = "Could not resolve host: no network";
		}

		public bool isDone { get { return true; } }

		public float progress { get { return 1f; } }
	}
}
