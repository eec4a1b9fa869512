// The font (and its size range) that a TextLocalizer uses for one language.
using System;
using UnityEngine;

[Serializable]
public class CustomFont
{
	/// <summary>
	/// The language code, e.g. "ru".
	/// </summary>
	public string Language;
	public Font TargetFont;
	/// <summary>
	/// The best-fit size range; it applies only when both are non-zero.
	/// </summary>
	public int FontSizeMin;
	public int FontSizeMax;
}
