// A language pack as read from Resources/Localization/<code>.json: one JSON object whose keys are
// the text keys and whose values are the texts in that language.
using System.Collections.Generic;

public class LanguageData
{
	public string[] KeyList;
	public string[] ValueList;

	/// <summary>
	/// Takes the object's keys in order, with their string values.
	/// </summary>
	public static explicit operator LanguageData (JSONObject json)
	{
		LanguageData data = new LanguageData ();
		List<string> keys = new List<string> ();
		List<string> values = new List<string> ();
		if (json != null && json.keys != null) {
			for (int i = 0; i < json.keys.Count; i++) {
				keys.Add (json.keys [i]);
				values.Add (json.list [i].str);
			}
		}
		data.KeyList = keys.ToArray ();
		data.ValueList = values.ToArray ();
		return data;
	}
}
