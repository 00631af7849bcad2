using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class UI2Code : MonoBehaviour {
    /// <summary>
    /// When true, Start also maps children named with the "str_" prefix to Text fields; it is read
    /// only in Start, so it must be set before Start runs.
    /// </summary>
    public bool m_exportStr = false;
    public Transform m_root = null; 
	// need to be unique
    private Dictionary<string, string> m_prefixClassNameMap = new Dictionary<string, string>();

    /// <summary>
    /// Declaration lines and lookup lines are filled in the same traversal order, so entry i of
    /// each list refers to the same node.
    /// </summary>
    List<string> m_declareCodes = new List<string>();
    List<string> m_findUICodes = new List<string>();
    HashSet<string> m_varNamesSet = new HashSet<string>();

    /// <summary>
    /// Without a root nothing is registered or written. The prefix table must be filled before
    /// DoUI2Code, because the traversal matches names against it.
    /// </summary>
    void Start () {
        if (m_root == null) 
            return;

	    m_prefixClassNameMap.Add("img_",		"Image");
	    m_prefixClassNameMap.Add("txt_",		"Text");
	    m_prefixClassNameMap.Add("pan_",		"GameObject");
	    m_prefixClassNameMap.Add("btn_",		"Button");
	    m_prefixClassNameMap.Add("toggle_",	    "Toggle");
        m_prefixClassNameMap.Add("slider_",		"Slider");
	    m_prefixClassNameMap.Add("scroll_",	    "ScrollRect");
	    m_prefixClassNameMap.Add("input_",		"InputField");

	    if(m_exportStr)
		    m_prefixClassNameMap.Add("str_",   "Text");

        DoUI2Code();
	}

	void DoUI2Code () {
		m_declareCodes.Clear ();
		m_findUICodes.Clear ();
        m_varNamesSet.Clear();

		UIToCode (m_root);
		OutputCode ();
	}

	/// <summary>
	/// Underscore-separated parts are joined after "m_", with the first letter of every part after
	/// the first upper-cased, e.g. "btn_ok_close" gives "m_btnOkClose". RemoveEmptyEntries makes
	/// doubled or trailing underscores vanish.
	/// </summary>
	string GetVarName(string name) {
		string varName = "m_";
		string[] split = name.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);

		for (int i=0; i<split.Length; i++) {
			string curStr = split [i];
			if (i > 0) {
				int num = curStr.Length;
				string first = curStr.Substring (0, 1);
				string remaining = curStr.Substring (1, num-1);
				curStr = first.ToUpper () + remaining;
			}
			varName += curStr;
		}
		
		return varName;
	}
	
	void GetCodeForClass(string name, string className) {
		string varName = GetVarName(name);
		bool changedVarName = false;
        // A repeated variable name gets "_1" appended, and both of its output lines are tagged so
        // the clash is visible in the written file.
        if (m_varNamesSet.Contains(varName))
        {
            varName = varName + "_1";
            changedVarName = true;
        }
		m_varNamesSet.Add(varName);
		
		string declareCode = string.Format("private {0} {1};", className, varName);
		string findUICode = string.Empty;
		// A plain GameObject needs no GetComponent call, so its lookup line stops at
		// FindChildObject.
		if(className.Equals("GameObject"))
		{
			findUICode = string.Format("{0} = FindChildObject (\"{1}\");", varName, name);
		}
		else
		{
			findUICode = string.Format("{0} = FindChildObject (\"{1}\").GetComponent<{2}>();", varName, name, className);
		}
		if (changedVarName) {
			declareCode += "//duplicated!";
			findUICode += "//duplicated!";
		}

        m_declareCodes.Add(declareCode);
        m_findUICodes.Add(findUICode);
    }

	/// <summary>
	/// Depth-first walk: each child is matched against the prefixes before its own children are
	/// visited, and unmatched nodes are still descended into. The root itself is never matched.
	/// </summary>
	void UIToCode(Transform root) { 
		int childCount = root.childCount;

		for(int i = 0; i < childCount; i++)
		{
			Transform curNode = root.GetChild(i);
			string name = curNode.gameObject.name;
			
			foreach(string prefix in m_prefixClassNameMap.Keys)
			{
				if(name.StartsWith(prefix))
				{
					var className = m_prefixClassNameMap[prefix];
					GetCodeForClass(name, className);
				}
			}

			UIToCode(curNode);
		}
    }

	void OutputCode() {
		string filename = m_root.gameObject.name + ".cs";
		// The path is relative to the process working directory, and File.CreateText replaces any
		// existing file of that name.
		string path = "../" +filename;
		Debug.Log("Code saved to " + path);
		
		StreamWriter sr = File.CreateText(path);
        sr.WriteLine("/////////////////////////////");
        foreach (var str in m_declareCodes)
        {
            sr.WriteLine(str);
        }

        sr.WriteLine("/////////////////////////////");
        foreach (var str in m_findUICodes)
        {
            sr.WriteLine(str);
        }
        sr.Close();
    }
}
