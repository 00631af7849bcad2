/*
 * Keeps one process-wide table of localized strings. loadText reads a language's JSON file and
 * copies each entry under its "root" object into a new dictionary, which then replaces the old
 * one. The indexer looks keys up in that dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using Britero.Core;
using LitJson;

public class TextData
{
	private static TextData s_instance;
	private Dictionary<string, string> m_textDictionary;

    private static readonly string[] languageName = new string[] {
        "zh-Hans"
    };

	public static TextData Instance {
		get {
			if (s_instance == null) {
				s_instance = new TextData();
			}
			return s_instance;
		}
	}

	public TextData()
	{
	}

    public string this[string key] {
        get {
			if (m_textDictionary == null) {
				return string.Empty;
			}

            // Before any load this returns an empty string; after a load, a missing key comes back
            // as "?" plus the key, for example "?confirm".
            return m_textDictionary.ContainsKey(key) ? m_textDictionary[key] : ("?" + key);
        }
    }

	public void loadText(Language language)
	{
        // languageName has a single entry, so only Language value 0 maps to a file name.
        string strLanguage = languageName[(int)language];

        // clear and reload it
        JsonData textStrings = Utils.LoadTextJsonFile(strLanguage);

		Dictionary<string, string> dic = new Dictionary<string, string>();

		JsonData root = textStrings["root"];

		foreach (string key in root.Keys) {
			dic.Add(key, (string)root[key]);
		}

		m_textDictionary = dic;

	}
}
