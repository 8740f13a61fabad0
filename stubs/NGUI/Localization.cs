// Stand-in for NGUI's Localization: reads the "Localization" table (KEY,English,...) from Resources
// and answers a key with its text in the current language, or the key itself when it has none.
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> sTable;
	static string[] sLanguages;
	/// <summary>
	/// Fixed to English here with no way to change it, unlike NGUI, whose Localization.language
	/// property switches the language.
	/// </summary>
	static string sLanguage = "English";

	public static string Get(string key)
	{
		if (sTable == null) Load();
		string[] values;
		int column = System.Array.IndexOf(sLanguages, sLanguage);
		if (key != null && sTable.TryGetValue(key, out values) && column >= 0 && column < values.Length) return values[column];
		return key;
	}

	static void Load()
	{
		sTable = new Dictionary<string, string[]>();
		sLanguages = new string[0];
		TextAsset asset = Resources.Load("Localization", typeof(TextAsset)) as TextAsset;
		if (asset == null) return;
		bool header = true;
		foreach (string line in asset.text.Split('\n'))
		{
			if (line.Trim().Length == 0) continue;
			List<string> cells = Split(line.TrimEnd('\r'));
			string[] values = cells.GetRange(1, cells.Count - 1).ToArray();
			if (header) { sLanguages = values; header = false; }
			else sTable[cells[0]] = values;
		}
	}

	static List<string> Split(string line)
	{
		List<string> cells = new List<string>();
		System.Text.StringBuilder cell = new System.Text.StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (c == '"') { if (quoted && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; } else quoted = !quoted; }
			else if (c == ',' && !quoted) { cells.Add(cell.ToString()); cell.Length = 0; }
			else cell.Append(c);
		}
		cells.Add(cell.ToString());
		return cells;
	}
}
