/*
 * Serializable response shape that adds a list of entries under the inherited base fields, where
 * each entry holds version strings and a url.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ForceUpdateResponse: BaseResponse
{
	public List<ForceUpdateData> data;
}

[System.Serializable]
public class ForceUpdateData{
	public List<VersionData> version;
	public string url;
}

[System.Serializable]
public class VersionData{
	public string app_version;
}
