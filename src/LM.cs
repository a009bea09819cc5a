/*
 * Translates keys from per-table CSV resources, loading and parsing each table once, on first use,
 * for the current language. A header row names the language columns, and column 0 holds keys. A
 * lookup that misses falls back to the key itself, or to caller-given strings chosen by language.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class LM
{
	private static readonly Dictionary<TranslationTable, Dictionary<string, string>> _tables = new Dictionary<TranslationTable, Dictionary<string, string>>();

	public static string Text(string key, TranslationTable table = TranslationTable.MCSV)
	{
		string text;
		return key != null && _GetTable(table).TryGetValue(key, out text) ? text : key;
	}

	public static string Text(string key, string zh, string en)
	{
		// Reorders zh and en to match the five-argument overload, with no separate cn text.
		return Text(key, en, zh, null, TranslationTable.MCSV);
	}

	public static string Text(string key, string en, string zh, string cn, TranslationTable table)
	{
		string text;
		if (key != null && _GetTable(table).TryGetValue(key, out text))
			return text;
		switch (LanguageManager.currentLanguage)
		{
		case UserLanguage.en_US: return en;
		// zh_CN prefers cn and uses zh when cn is null; languages not listed get zh.
		case UserLanguage.zh_CN: return cn ?? zh;
		default: return zh;
		}
	}

	internal static void Reload()
	{
		// Clearing the cache makes the next lookup reparse the CSV, picking up a changed current
		// language.
		_tables.Clear();
	}

	private static Dictionary<string, string> _GetTable(TranslationTable table)
	{
		Dictionary<string, string> dic;
		if (!_tables.TryGetValue(table, out dic))
		{
			dic = new Dictionary<string, string>();
			TextAsset csv = Resources.Load<TextAsset>("Localization/" + table);
			if (csv != null)
			{
				List<List<string>> rows = _ParseCSV(csv.text);
				int column = rows.Count > 0 ? rows[0].IndexOf(LanguageManager.currentLanguage.ToString()) : -1;
				// column > 0 skips loading when the language is missing or sits in the key column.
				// Rows too short or with empty keys are skipped, and a repeated key keeps its last
				// value.
				for (int i = 1; i < rows.Count && column > 0; i++)
				{
					if (rows[i].Count > column && rows[i][0].Length > 0)
						dic[rows[i][0]] = rows[i][column];
				}
			}
			_tables[table] = dic;
		}
		return dic;
	}

	private static List<List<string>> _ParseCSV(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(field.ToString()); field.Length = 0; }
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				row.Add(field.ToString()); field.Length = 0;
				rows.Add(row); row = new List<string>();
			}
			else field.Append(c);
		}
		// A file ending with a line break adds no empty trailing row.
		if (field.Length > 0 || row.Count > 0) { row.Add(field.ToString()); rows.Add(row); }
		return rows;
	}
}
