// Stand-in for NGUI: Localization (old API, Localization.instance). The language file is the Resources text asset
// "Localization", CSV: a header "KEY,English,...", then a key and one text per language on each row.
// Get returns the text in the current language, or the key itself when there is none.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Localization
{
	static Localization mInstance;
	public static Localization instance { get { if (mInstance == null) mInstance = new Localization(); return mInstance; } }

	Dictionary<string, string[]> mDict;
	string[] mLanguages = new string[0];

	// The chosen language is kept in PlayerPrefs "Language"; the first language of the file by default.
	public string currentLanguage
	{
		get { Load(); return PlayerPrefs.GetString("Language", mLanguages.Length > 0 ? mLanguages[0] : ""); }
		set
		{
			Load();
			if (mLanguages.Length > 0 && System.Array.IndexOf(mLanguages, value) < 0) { Debug.LogWarning("Localization: no language " + value); return; }
			PlayerPrefs.SetString("Language", value);
		}
	}

	public string Get(string key)
	{
		Load();
		string[] texts;
		string language = currentLanguage;
		int i = System.Array.IndexOf(mLanguages, language);
		if (key == null || !mDict.TryGetValue(key, out texts)) return key;
		if (i >= 0 && texts[i].Length > 0) return texts[i];
		return texts.Length > 0 && texts[0].Length > 0 ? texts[0] : key;
	}

	void Load()
	{
		if (mDict != null) return;
		mDict = new Dictionary<string, string[]>();
		TextAsset asset = Resources.Load("Localization") as TextAsset;
		if (asset == null) return;
		List<List<string>> rows = ReadCsv(asset.text.TrimStart((char)0xFEFF));
		if (rows.Count == 0) return;
		mLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
		for (int r = 1; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			if (row.Count < 2 || row[0].Length == 0) continue;
			string[] texts = new string[mLanguages.Length];
			for (int i = 0; i < texts.Length; i++) texts[i] = i + 1 < row.Count ? row[i + 1].Replace("\\n", "\n") : "";
			mDict[row[0]] = texts;
		}
	}

	// Fields split by commas; a quoted field may hold commas, line breaks and doubled quotes.
	static List<List<string>> ReadCsv(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false, any = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
				else quoted = false;
				continue;
			}
			if (c == '"') { quoted = true; any = true; }
			else if (c == ',') { row.Add(field.ToString()); field.Clear(); any = true; }
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				if (any) { row.Add(field.ToString()); rows.Add(row); }
				row = new List<string>(); field.Clear(); any = false;
			}
			else { field.Append(c); any = true; }
		}
		if (any) { row.Add(field.ToString()); rows.Add(row); }
		return rows;
	}
}
