/*
 * Serializable containers for help content. HelpModel holds three sections, and each section or
 * item stores its entries as a list of keys beside a list of values, a shape Unity's serializer
 * can handle where a dictionary cannot. Kicking and Defence share HelpData's shape, but HelpModel
 * has no field of either type.
 */
using System.Collections.Generic;

[System.Serializable]
public class HelpModel
{
	public BlitzScroring blitzScroring;
	public ContestRewards contestRewards;
	public SeasonRewards seasonRewards;
}

[System.Serializable]
public class BlitzScroring
{
	public List<string> keys;
	public List<HelpData> values;
}

[System.Serializable]
public class ContestRewards
{
	public List<string> keys;
	public List<HelpData> values;
}

[System.Serializable]
public class SeasonRewards
{
	public List<string> keys;
	public List<HelpData> values;
}

[System.Serializable]
public class HelpData
{
	public List<string> keys;
	public List<string> values;
}

[System.Serializable]
public class Kicking
{
	public List<string> keys;
	public List<string> values;
}

[System.Serializable]
public class Defence
{
	public List<string> keys;
	public List<string> values;
}
