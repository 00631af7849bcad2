/*
 * Builds one row of the boss damage ranking from a prefab and fills it from a top-list entry:
 * name, level, damage and a rank string given by the caller.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public class WorldBossRankingCellPan
{

	private Text	m_txtPlayerName	= null;
	private Text	m_txtPlayerLevel	= null;
	private Text	m_txtOutputDamage	= null;
	private Button	m_btnLineup		= null;
	private Text	m_txtRank		= null;

	public GameObject ObjectInstance
	{
		get; private set;
	}

	public GameObject Create(Britero.Scene scene, GameObject parent)
	{
		ObjectInstance = scene.InstantiatePrefab(parent, "UI/WorldBoss/world_boss_ranking_cell");

		m_txtPlayerName = Britero.Scene.FindChildObject(ObjectInstance, "txt_player_name").GetComponent<Text>();
		m_txtPlayerLevel = Britero.Scene.FindChildObject(ObjectInstance, "txt_player_level").GetComponent<Text>();
		m_txtOutputDamage = Britero.Scene.FindChildObject(ObjectInstance, "txt_output_damage").GetComponent<Text>();
		m_btnLineup = Britero.Scene.FindChildObject(ObjectInstance, "btn_lineup").GetComponent<Button>();
		m_txtRank = Britero.Scene.FindChildObject(ObjectInstance, "txt_rank").GetComponent<Text>();
		
		return ObjectInstance;
	}
	
	public void RefreshData(JsonData bossTopRank, string index)
	{
		m_txtPlayerName.text	= (string)bossTopRank["playerNickName"];
		m_txtPlayerLevel.text	= TextData.Instance["level_sign"] + (int)bossTopRank["playerLevel"];
		m_txtOutputDamage.text	= ((long)bossTopRank["damage"]).ToString();
		m_txtRank.text			= index;
		// The lineup button fetches that player, switches GameData to enemy player data before
		// applying the response, and then changes to LineupBaseScene with reinit and
		// resetUsePlayerData set to 0.
		Britero.Scene.AddButtonAction(m_btnLineup, () => {
			HttpClient.GetPlayerByPlayerId((string)bossTopRank["playerId"], (JsonData jsonData) => {
				GameData.Instance.UseEnemyPlayerData();
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				Dictionary<string, object> dict = new Dictionary<string, object>();
				dict["reinit"] = 0;
				dict["resetUsePlayerData"] = 0;
				Britero.SceneManager.Instance.ChangeToScene("LineupBaseScene", null, dict);
			});
		});
	}
}
