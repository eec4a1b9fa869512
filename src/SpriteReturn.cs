// Names the local file of a profile picture: avatars are saved under the file name of their URL.
using System.IO;

public class SpriteReturn
{
	static SpriteReturn instance;

	public static SpriteReturn Instance {
		get {
			if (instance == null) {
				instance = new SpriteReturn ();
			}
			return instance;
		}
	}

	/// <summary>
	/// The file name of a picture URL, without its query ("http://host/avatars/3.png?v=2" gives
	/// "3.png"); empty for an empty URL.
	/// </summary>
	public string getOnlyProfilePicFileName (string url)
	{
		if (string.IsNullOrEmpty (url)) {
			return string.Empty;
		}
		int query = url.IndexOf ('?');
		if (query >= 0) {
			url = url.Substring (0, query);
		}
		return Path.GetFileName (url);
	}
}
