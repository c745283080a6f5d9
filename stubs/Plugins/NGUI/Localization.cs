// Stand-in for NGUI: Localization (old API, Localization.instance). No language file is shipped, so Get returns
// the key itself (NGUI's behaviour when there is none).
using UnityEngine;

public class Localization
{
	static Localization mInstance;
	public static Localization instance { get { if (mInstance == null) mInstance = new Localization(); return mInstance; } }

	// The chosen language is kept in PlayerPrefs "Language".
	public string currentLanguage
	{
		get { return PlayerPrefs.GetString("Language", ""); }
		set { PlayerPrefs.SetString("Language", value); }
	}

	/// <summary>
	/// Any language gives the key back.
	/// </summary>
	public string Get(string key) { return key; }
}
