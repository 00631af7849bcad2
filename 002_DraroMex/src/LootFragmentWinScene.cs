using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using LitJson;

public class LootFragmentWinScene : Scene
{
	// cache UI property

	// congratulation text
	private Text m_txtCongratulation;

	// fragment name text
	private Text m_txtFragmentName;

	// player experience text
	private Text m_txtPlayerExp;

	// bonus text
	private Text m_txtBonus;

	// experience fill bar
	private Image m_imgExp;

	// scroll rect which conatins fighter property pan
	private ScrollRect m_scrollRect;

	// pan for indictaing scroll rect's status
	private GameObject m_panDownIconDown;

	// replay button
	private Button m_btnReplay;

	// continue button
	private Button m_btnContinue;

	// loot again button
	private Button m_btnLootAgain;

	// win and lose effect panels
	private GameObject m_panEffFighterWin;
	private GameObject m_panEffFighterLose;

	// height of scrollRect content
	private float m_scrollRectContentHeight;

	public LootFragmentWinScene()
		: base()
	{
		CacheGroupName = "lootFragment";
	}

	// create scene
	public override GameObject Create()
	{
		// load gameobject from preload file
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootFragment/loot_fragment_win");

		// cache UI property
		m_txtCongratulation = FindChildObject("txt_congratulation").GetComponent<Text>();
		m_txtFragmentName = FindChildObject("txt_fragment_name").GetComponent<Text>();
		m_txtPlayerExp = FindChildObject("txt_player_exp").GetComponent<Text>();
		m_txtBonus = FindChildObject("txt_bonus").GetComponent<Text>();
		m_imgExp = FindChildObject("img_exp").GetComponent<Image>();
		m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
		m_panDownIconDown = FindChildObject("pan_down_icon_down");
		m_btnReplay = FindChildObject("btn_replay").GetComponent<Button>();
		m_btnContinue = FindChildObject("btn_continue").GetComponent<Button>();
		m_btnLootAgain = FindChildObject("btn_loot_again").GetComponent<Button>();
		m_panEffFighterWin = FindChildObject("eff_fight_win");
		m_panEffFighterLose = FindChildObject("eff_fight_lose");

		m_scrollRectContentHeight = m_scrollRect.content.rect.height;

		return RootObject;
	}

	// enter current scene
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		if(data.ContainsKey("result"))
		{
			// data always need result, missileKey, engineKey, lootSuccess and levelUp
			RefreshSingleResult(data);
			// The continue button is mirrored to the opposite side of the replay button, so the
			// two sit symmetrically when both show.
			m_btnContinue.transform.localPosition = new Vector3(-m_btnReplay.transform.localPosition.x,
				m_btnContinue.transform.localPosition.y, m_btnContinue.transform.localPosition.z);
		}
		else
		{
			// data always need resultList, missileKey, engineKey and lootSuccess
			RefreshMultiResult(data);
			// Replay is hidden for multiple raids, so continue is centred alone.
			m_btnContinue.transform.localPosition = new Vector3(0.0f,
				m_btnContinue.transform.localPosition.y, m_btnContinue.transform.localPosition.z);
		}

	}

	// exit current scene
	public override void Exit()
	{
		// yr is not declared here; the exit is driven by an "out" trigger on it.
		m_anim.SetTrigger("out");
	}

	/// <summary>
	/// Shows one raid; a result above zero counts as a win, zero or below as a loss.
	/// </summary>
	private void RefreshSingleResult(Dictionary<string, object> data)
	{
		JsonData resultJsonData = (JsonData)data["result"];
		string missileKey = (string)data["missileKey"];
		string engineKey = (string)data["engineKey"];
		bool lootSuccess = (bool)data["lootSuccess"];
		bool levelUp = (bool)data["levelUp"];

		int result = (int)resultJsonData["result"];
		m_panEffFighterWin.SetActive(result > 0);
		m_panEffFighterLose.SetActive(result <= 0);
		m_txtCongratulation.text = TextData.Instance[result > 0 ? "battle_successed" : "battle_failed"];
		m_txtPlayerExp.text = ((int)resultJsonData["playerExp"]).ToString();
		m_txtBonus.text = ((int)resultJsonData["cash"]).ToString();
		if(!lootSuccess)
		{
			m_txtFragmentName.text = TextData.Instance["loot_failed"];
		}
		else
		{
			// When the loot succeeded, a null missileKey means the fragment belongs to the engine
			// named by engineKey.
			if(null != missileKey)
			{
				Missile missile = Missile.MakeDummyMissile(missileKey);
				m_txtFragmentName.text = string.Format(TextData.Instance["loot_fragment_desc"],
					missile.GetName(), UIUtils.GetRatingColorHex((int)missile.StaticData["rating"]));
			}
			else
			{
				Equipment engine = Equipment.MakeDummyEquipment(engineKey);
				m_txtFragmentName.text = string.Format(TextData.Instance["loot_fragment_desc"],
					engine.GetName(), UIUtils.GetRatingColorHex((int)engine.StaticData["rating"]));
			}
		}

		// Exp bar and replay show only on a win, loot again only on a loss.
		m_imgExp.gameObject.SetActive(result > 0);
		m_btnReplay.gameObject.SetActive(result > 0);
		m_btnLootAgain.gameObject.SetActive(result <= 0);

		// remove all children in scroll rect content
		RemoveAllChildren(m_scrollRect.content.gameObject);

		// add fighter pan to scroll rect's content
		if(result > 0)
		{
			// use how may fighter depenteds on lineupslot data
			List<LineupSlot> lineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;

			// Panels are stacked downward from the top: each goes at the running offset, which
			// then drops by its height. Two 100-high panels sit at 0 and -100, ending at -200.
			float totalHeight = 0;
			for(int i = 0; i < lineupSlots.Count; i++)
			{
				LineupSlot slot = lineupSlots[i];
				string id = slot.FighterId;
				// Empty slots get no panel, so the list length can differ from the slot count.
				if(null != id && id != string.Empty)
				{
					CampaignResultFighterPan panFighter = new CampaignResultFighterPan();
					GameObject panFighterObject = panFighter.Create(this, m_scrollRect.content.gameObject);
					panFighter.RefreshData(slot, (int)resultJsonData["fighterExp"]);

					float height = ((RectTransform)panFighterObject.transform).rect.height;

					panFighterObject.transform.localPosition = new Vector3(0.0f, totalHeight, 0.0f);

					totalHeight -= height;
				}
			}

			// The content is never smaller than its prefab height, so a short list still fills the
			// view; 200 of stacking against 300 of content keeps 300.
			totalHeight = -totalHeight > m_scrollRectContentHeight ? -totalHeight : m_scrollRectContentHeight;
			m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, totalHeight);

			// add listener to scroll rect
			UIUtils.SetScrollRrectListener(m_scrollRect, null, m_panDownIconDown, true);
		}

		// add replay button action
		AddButtonAction(m_btnReplay, () => {
			// pop top scene quickly
			SceneManager.Instance.PopScene(false);

			// set battle play end callback
			BattleManager.Instance.PlayEndCallback = () => {
				// goback to the last scene
				SceneManager.Instance.GoBack();
				
				// push LootFragmentWinScene
				Dictionary<string, object> sceneData = new Dictionary<string, object>();
				sceneData["result"] = resultJsonData;
				sceneData["missileKey"] = missileKey;
				sceneData["engineKey"] = engineKey;
				sceneData["lootSuccess"] = lootSuccess;
				sceneData["levelUp"] = levelUp;
				SceneManager.Instance.PushScene("LootFragmentWinScene", null, sceneData);
			};
			
			// enter battle, campaign data has save succesed in command
			BattleManager.Instance.EnterBattle((long)resultJsonData["battleSeed"], BattleManager.BattleType.Replay);

			// set current star so that toggle opponent missiles is available
			BattleManager.Instance.Star = (int)resultJsonData["result"];
		});

		// loot again button action
		AddButtonAction(m_btnLootAgain, () => {
			// pop top scene and should clean all scene cache
			SceneManager.Instance.PopScene(true);
		});

		// continue button action
		AddButtonAction(m_btnContinue, () => {
			// pop top scene quickly
			SceneManager.Instance.PopScene(false);

			// push MessageUnlock when level up
			if(levelUp)
			{
				SceneManager.Instance.PushScene("MessageUnlock");
			}
		});
	}
	
	/// <summary>
	/// Shows several raids summed into one; each entry's playerExp, cash and fighterExp are added.
	/// An empty list shows zeros, yet the text still reads as a success.
	/// </summary>
	private void RefreshMultiResult(Dictionary<string, object> data)
	{
		JsonData resultListJsonData = (JsonData)data["resultList"];
		string missileKey = (string)data["missileKey"];
		string engineKey = (string)data["engineKey"];
		bool lootSuccess = (bool)data["lootSuccess"];

		// calc all battle result
		int totalPlayerExp = 0, totalFighterExp = 0, totalCash = 0;
		int targetCount = resultListJsonData.Count;
		for(int i = 0; i < targetCount; ++i)
		{
			totalPlayerExp += (int)resultListJsonData[i]["playerExp"];
			totalCash += (int)resultListJsonData[i]["cash"];
			totalFighterExp += (int)resultListJsonData[i]["fighterExp"];
		}
		
		m_txtCongratulation.text = TextData.Instance["battle_successed"];
		m_txtPlayerExp.text = totalPlayerExp.ToString();
		m_txtBonus.text = totalCash.ToString();

		if(!lootSuccess)
		{
			m_txtFragmentName.text = TextData.Instance["loot_failed"];
		}
		else
		{
			if(null != missileKey)
			{
				Missile missile = Missile.MakeDummyMissile(missileKey);
				m_txtFragmentName.text = string.Format(TextData.Instance["loot_fragment_multi_desc"], targetCount,
					missile.GetName(), UIUtils.GetRatingColorHex((int)missile.StaticData["rating"]));
			}
			else
			{
				Equipment engine = Equipment.MakeDummyEquipment(engineKey);
				m_txtFragmentName.text = string.Format(TextData.Instance["loot_fragment_multi_desc"], targetCount,
					engine.GetName(), UIUtils.GetRatingColorHex((int)engine.StaticData["rating"]));
			}
		}

		// Exp bar, replay and loot again never show for multiple raids.
		m_panEffFighterWin.SetActive(true);
		m_panEffFighterLose.SetActive(false);
		m_imgExp.gameObject.SetActive(false);
		m_btnReplay.gameObject.SetActive(false);
		m_btnLootAgain.gameObject.SetActive(false);

		// remove all children in scroll rect content
		RemoveAllChildren(m_scrollRect.content.gameObject);
		
		// use how may fighter depenteds on lineupslot data
		List<LineupSlot> lineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;

		float totalHeight = 0;
		for(int i = 0; i < lineupSlots.Count; i++)
		{
			LineupSlot slot = lineupSlots[i];
			string id = slot.FighterId;
			if(null != id && id != string.Empty)
			{
				CampaignResultFighterPan panFighter = new CampaignResultFighterPan();
				GameObject panFighterObject = panFighter.Create(this, m_scrollRect.content.gameObject);
				// Every fighter panel gets the summed fighter experience across all raids.
				panFighter.RefreshData(slot, totalFighterExp);

				float height = ((RectTransform)panFighterObject.transform).rect.height;

				panFighterObject.transform.localPosition = new Vector3(0.0f, totalHeight, 0.0f);

				totalHeight -= height;
			}
		}

		totalHeight = -totalHeight > m_scrollRectContentHeight ? -totalHeight : m_scrollRectContentHeight;
		m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, totalHeight);

		// continue button action
		AddButtonAction(m_btnContinue, () => {
			// pop top scene quickly
			SceneManager.Instance.PopScene(false);
		});
	}
}
