/*
 * Builds one fighter portrait cell for the arena ranking view: Create instantiates the prefab and
 * caches its image and text children, and RefreshData then fills them from a fighter key. Create
 * must run first, because RefreshData writes into the cached components.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

public class ArenaRankingFighterCellPan
{
	private Image m_imgFighter;
	private Image m_imgTop;
	private Text m_txtFighterNameShadow;
	private Text m_txtFighterName;

	public GameObject ObjectInstance;

	public GameObject Create (Scene scene, GameObject parent)
	{
		ObjectInstance = scene.InstantiatePrefab (parent, "UI/Arena/arena_ranking_fighter_cell");
		m_imgFighter = Scene.FindChildObject (ObjectInstance, "img_fighter").GetComponent<Image> ();
		m_imgTop = Scene.FindChildObject (ObjectInstance, "img_top").GetComponent<Image> ();
		m_txtFighterNameShadow = Scene.FindChildObject (ObjectInstance, "txt_fighter_name_shadow").GetComponent<Text> ();
		m_txtFighterName = Scene.FindChildObject (ObjectInstance, "txt_fighter_name").GetComponent<Text> ();
		return ObjectInstance;
	}

	/// <summary>
	/// Only the key's first character is read as the type id, so the type must be a single digit;
	/// the rest of the key is the fighter's own id.
	/// </summary>
	public void RefreshData (string fighterKey)
	{
		int fighterTypeId = int.Parse (fighterKey.Substring (0, 1));
		Fighter fighter = new Fighter ();
		string name = string.Empty;
		// For an NPC key the display name comes from the text table under the original key, and
		// the key is then rebuilt with the regular fighter type digit so Fighter can load it. For
		// example, if fighter_npc were 3 and fighter were 2, key "3105" would become "2105".
		if (fighterTypeId == (int)DataMgr.Instance.TypeData ["fighter_npc"]) {
			name = TextData.Instance ["name_" + fighterKey];
			fighterKey = ((int)DataMgr.Instance.TypeData ["fighter"]) + fighterKey.Substring (1, fighterKey.Length - 1);
			fighter.InitForTypeID (fighterKey);
		} else {
			fighter.InitForTypeID (fighterKey);
			name = fighter.GetName ();
		}

		// The rating from the fighter's static data picks the small edge frame sprite.
		int rating = (int)fighter.StaticData ["rating"];
		m_imgFighter.sprite = UIUtils.GetFighterIconSprite (fighter);
		m_imgTop.sprite = UIUtils.GetRatingSmallEdgeSprite (rating);
		// The shadow text and the main text get the same name so that they stay layered.
		m_txtFighterNameShadow.text = name;
		m_txtFighterName.text = name;
	}

	public void SetActive (bool isActive)
	{
		ObjectInstance.SetActive (isActive);
	}
}
