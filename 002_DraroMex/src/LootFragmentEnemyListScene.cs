/*
 * Shows five loot targets for one fragment and lets the player rob the selected one, either in a
 * single battle or, for NPC rows only, through a ten-time request with no battle. Enter reads the
 * fragment keys from the scene data and calls RefreshEnemy. RefreshEnemy mixes random real
 * fragment owners with NPC rows and reuses or creates cell panels for them. Each cell's click
 * callback stores the chosen panel and its cache data in shared fields, which DoLootFragment and
 * DoLootFragmentTenTimes read after checking pvpEnergy. Single battles go through EnterBattle,
 * which configures BattleManager and defers the player-data update and the win-scene push until
 * battle playback ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using LitJson;

/// <summary>
/// The selection lives in two fields that a cell callback sets together and RefreshEnemy clears
/// together; both loot actions refuse to run while the cache-data field is null.
/// </summary>
public class LootFragmentEnemyListScene : Scene 
{
	private GameObject m_holderEnemyCell;
	private Button m_btnBack;
    private Button m_btnChangeEnemy;
    private Button m_btnLoot;
    private Button m_btnLootTen;

    /// <summary>
    /// Panels created so far, in display order; RefreshEnemy reuses them by index and only appends
    /// when fewer exist than rows to show, and this class never destroys them.
    /// </summary>
    private List<LootFragmentEnemyCellPan> m_enemyCellList;

    private LootFragmentEnemyCellPan m_selectedLootFragmentEnemyCellPan;
    private LootFragmentEnemyCacheData m_selectedLootFragmentEnemyCacheData;

    /// <summary>
    /// m_fragmentKey drives the enemy list and is sent as the second loot argument;
    /// m_ownFragmentKey is sent as the first.
    /// </summary>
    private string m_fragmentKey;
    private string m_ownFragmentKey;
    /// <summary>
    /// Only forwarded to LootFragmentWinScene; null when the entry data lacks them.
    /// </summary>
    private string m_missileKey;
    private string m_engineKey;

    public LootFragmentEnemyListScene() : base()
	{
		CacheGroupName = "lootFragment";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.CanvasObject, "UI/LootFragment/loot_fragment_enemy_list");

		// The holder marks the layout: its parent receives new cells, its local y is the first
		// row, and its rect height is the row step.
		m_holderEnemyCell = this.FindChildObject("holder_enemy_cell");

		m_btnBack = this.FindChildObject("btn_back").GetComponent<Button>();
        m_btnChangeEnemy = this.FindChildObject("btn_change_enemy").GetComponent<Button>();
        m_btnLoot = this.FindChildObject("btn_loot").GetComponent<Button>();
        m_btnLootTen = this.FindChildObject("btn_loot_ten").GetComponent<Button>();

		// Back is wired once here, while the change and loot buttons are wired in Enter.
		Scene.AddButtonAction (m_btnBack, delegate { SceneManager.Instance.GoBack();});

        // Created here so RefreshEnemy, which indexes into it, can run any time after Create.
        m_enemyCellList = new List<LootFragmentEnemyCellPan>();

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter (option, data);

        SceneManager.Instance.AddSharedScene("LootFragmentBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // With null data, the keys keep their earlier values and no list is built here.
        if (data != null)
        {
            // fragmentKey and ownFragmentKey are required, because the dictionary indexer throws
            // KeyNotFoundException when either is absent. The two optional keys below fall back to
            // null instead.
            m_fragmentKey = (string)data["fragmentKey"];
            m_ownFragmentKey = (string)data["ownFragmentKey"];
            
            if (data.ContainsKey("missileKey"))
            {
                m_missileKey = (string)data["missileKey"];
            }
            else
            {
                m_missileKey = null;
            }

            if (data.ContainsKey("engineKey"))
            {
                m_engineKey = (string)data["engineKey"];
            }
            else
            {
                m_engineKey = null;
            }

            RefreshEnemy(m_fragmentKey);
        }

        // Change enemy rerolls the whole list for the same fragment key, and the loot buttons read
        // the selection at click time rather than now.
        Scene.AddButtonAction(m_btnChangeEnemy, delegate { RefreshEnemy(m_fragmentKey); });
        Scene.AddButtonAction(m_btnLoot, delegate { DoLootFragment(); });
        Scene.AddButtonAction(m_btnLootTen, delegate { DoLootFragmentTenTimes(); });
	}

	public override void Exit()
	{
        // Leaving only fires the "out" trigger, so the root object must carry a MyAnimation
        // component.
        MyAnimation ani = RootObject.GetComponent<MyAnimation>();
        ani.SetTrigger("out");
	}

	public override void OnBecomeTop(bool needRefresh)
	{
        // A refreshed return to the top retries a single loot with whatever selection the fields
        // still hold.
        if (needRefresh)
        {
            DoLootFragment();
        }
	}

    /// <summary>
    /// Builds exactly five rows: zero to four randomly drawn real owners of the fragment, with NPC
    /// rows filling the rest, each inserted at a random position.
    /// </summary>
    public void RefreshEnemy(string missileFragmentKey)
    {
        // The old selection is cleared first because its cache data belongs to the previous list;
        // otherwise a loot could target an enemy no longer shown.
        if (m_selectedLootFragmentEnemyCellPan != null)
        {
            m_selectedLootFragmentEnemyCellPan.SetSelected(false);
            m_selectedLootFragmentEnemyCellPan = null;
            m_selectedLootFragmentEnemyCacheData = null;
        }

        Dictionary<string, List<FragmentOwner>> fragmentOwnerDict = GameData.Instance.CurrentPlayerData.mPlayerFragmentOwners.FragmentOwners;
        List<FragmentOwner> fragmentOwnerList = null;
        int fragmentOwnerListCount = 0;

        // An unknown key leaves zero owners, so all five rows become NPCs.
        if (fragmentOwnerDict.ContainsKey(missileFragmentKey))
        {
            fragmentOwnerList = fragmentOwnerDict[missileFragmentKey];
            fragmentOwnerListCount = fragmentOwnerList.Count;
        }

        int cellCount = 5;
        // Player rows are capped at four, so at least one NPC row always appears. Unity's integer
        // Random.Range excludes its maximum, hence the +1. Example: with 7 owners, max is 4 and
        // 0..4 player rows are drawn, leaving 5..1 NPC rows; with 2 owners, 0..2 player rows leave
        // 5..3 NPC rows.
        int maxPlayerOwnerCount = fragmentOwnerListCount < cellCount - 1 ? fragmentOwnerListCount : cellCount - 1;
        int curPlayerOwnerCount = Random.Range(0, maxPlayerOwnerCount + 1);
        int curNpcCount = cellCount - curPlayerOwnerCount;
        List<LootFragmentEnemyCacheData> lootFragmentEnemyDataList = new List<LootFragmentEnemyCacheData>();

        // Copying lets owners be removed as they are drawn without touching the player data's own
        // list, so no owner appears twice. The draw count never exceeds the copy's size.
        List<FragmentOwner> randomFragmentOwnerList = new List<FragmentOwner>();
        for (int i = 0; i < fragmentOwnerListCount; ++i)
        {
            randomFragmentOwnerList.Add(fragmentOwnerList[i]);
        }

        for (int i = 0; i < curPlayerOwnerCount; ++i)
        {
            int randomFragmentOwnerListIndex = Random.Range(0, randomFragmentOwnerList.Count);
            FragmentOwner curFargmentOwner = randomFragmentOwnerList[randomFragmentOwnerListIndex];
            randomFragmentOwnerList.RemoveAt(randomFragmentOwnerListIndex);

            LootFragmentEnemyCacheData curLootFragmentData = new LootFragmentEnemyCacheData();
            curLootFragmentData.Name = curFargmentOwner.NickName;
            curLootFragmentData.Level = curFargmentOwner.Level;
            curLootFragmentData.FighterKeys = curFargmentOwner.FighterKeys;
            curLootFragmentData.IsNpc = false;
            curLootFragmentData.PlayerId = curFargmentOwner.PlayerId;
            // Insert positions run 0..Count inclusive, which shuffles the row order as rows are
            // added.
            lootFragmentEnemyDataList.Insert(Random.Range(0, lootFragmentEnemyDataList.Count + 1), curLootFragmentData);
        }

        PlayerInfo myPlayerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        JsonData fragmentOwnerDatas = BattleDataMgr.Instance.LootFragmentEnemyData;
        // NPC rows draw from LootFragmentEnemyData with replacement, so the same NPC entry can
        // fill several rows.
        for (int i = 0; i < curNpcCount; ++i)
        {
            int randomFragmentOwnerIndex = Random.Range(0, fragmentOwnerDatas.Count);
            JsonData curFragmentOwnerData = fragmentOwnerDatas[randomFragmentOwnerIndex];
            // enemy_list is a comma-separated string that becomes the row's fighter keys.
            string[] curFighterKeys = ((string)curFragmentOwnerData["enemy_list"]).Split(',');

            LootFragmentEnemyCacheData curLootFragmentData = new LootFragmentEnemyCacheData();
            curLootFragmentData.Name = UIUtils.GetRandomForceName();
            // Random.Range(0, 3) yields 0..2, so after the -1 the NPC level lands within one of
            // the player's own level; level 20 gives 19, 20 or 21.
            curLootFragmentData.Level = myPlayerInfo.level + Random.Range(0, 3) - 1;
            curLootFragmentData.FighterKeys = new List<string>(curFighterKeys);
            curLootFragmentData.IsNpc = true;
            curLootFragmentData.NpcId = (string)curFragmentOwnerData["id"];
            // NpcId is sent to the server, while NpcIndex is later used by
            // SetFromLoofFragmentEnemyData to build the defending group.
            curLootFragmentData.NpcIndex = randomFragmentOwnerIndex;
            lootFragmentEnemyDataList.Insert(Random.Range(0, lootFragmentEnemyDataList.Count + 1), curLootFragmentData);
        }

        // New cells stack downward by this height; with the holder at y 0 and height 120, row 2
        // sits at -240.
        float cellHeight = m_holderEnemyCell.transform.GetComponent<RectTransform>().rect.height;
        // refrsh cell list
        for(int i = 0; i < lootFragmentEnemyDataList.Count; ++i)
        {
            LootFragmentEnemyCellPan curPan;
            // Existing panels are reused in place, so only the first refresh creates and positions
            // cells.
            if(i < m_enemyCellList.Count)
            {
                curPan = m_enemyCellList[i];
            }
            else
            {
                curPan = new LootFragmentEnemyCellPan();
                GameObject go = curPan.Create(this, m_holderEnemyCell.transform.parent.gameObject);
                go.transform.localPosition = new Vector3(0, m_holderEnemyCell.transform.localPosition.y - i * cellHeight, 0);
                m_enemyCellList.Add(curPan);
            }

            // The copy is needed because a for-loop variable is shared across iterations in C#.
            // Capturing i directly would leave every callback reading 5 and indexing past the
            // list. curPan, declared inside the loop, is already per iteration.
            int index = i;
            curPan.RefreshData(lootFragmentEnemyDataList[i],
                delegate
                {
                    // Clicking the row that is already selected does nothing. Any other click
                    // deselects the previous panel, selects this one and stores its row data.
                    if (m_selectedLootFragmentEnemyCellPan == curPan)
                    {
                        return;
                    }

                    if (m_selectedLootFragmentEnemyCellPan != null)
                    {
                        m_selectedLootFragmentEnemyCellPan.SetSelected(false);
                    }
                    m_selectedLootFragmentEnemyCellPan = curPan;
                    m_selectedLootFragmentEnemyCellPan.SetSelected(true);
                    m_selectedLootFragmentEnemyCacheData = lootFragmentEnemyDataList[index];
                });
        }
    }

    private void DoLootFragment()
    {
        // Both loot paths require a selected row.
        if (m_selectedLootFragmentEnemyCacheData == null)
        {
            UIUtils.ShowPrompt(this, "please_select_loot_enemy");
            return;
        }

        System.DateTime now = Watch.Instance.Now;
        // Real-player rows are blocked while the Watch clock's hour is below 10, so 09:59 is
        // refused and 10:00 is allowed; NPC rows are allowed at any hour.
        if (!m_selectedLootFragmentEnemyCacheData.IsNpc && (now.Hour >= 0 && now.Hour < 10))
        {
            UIUtils.ShowPrompt(this, "can_not_loot_between_0_to_10");
            return;
        }

        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        // Below 2 pvpEnergy no loot request is sent. The player is offered either a way to get the
        // item with type id "210017" or to use one they hold.
        if (playerInfo.pvpEnergy < 2)
        {
            PlayerItems playerItems = GameData.Instance.CurrentPlayerData.mPlayerItems;
            Item item = playerItems.GetItemByTypeId("210017");
            if (item == null)
            {
                // With none held, a dummy item stands in so the message below still has an item
                // name and count to show.
                item = Item.MakeDummyItem("210017");
            }

            if (item.Count <= 0)
            {
                UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["warning_get_pvp_energy"], item.GetName()), 
                    delegate 
                    {
                        Dictionary<string, object> data = new Dictionary<string, object>();
                        data["reinit"] = 1;
                        // Goes to BlackmarketBaseScene by way of HomeScene, passing reinit = 1.
                        SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, data);
                    }, true);
            }
            else
            {
                UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["warning_use_pvp_energy"], item.GetName(), item.Count),
                    delegate 
                    {
                        HttpClient.UsePvpEnergyItem(item.ItemKey,
                            delegate(JsonData jsonData)
                            {
                                // After the item is used, this pops the scene before refreshing
                                // the player data from the response.
                                SceneManager.Instance.PopScene(false);
                                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                            });
                    }, true);
            }
            // Both branches return, so the loot itself always needs another press or a refreshed
            // OnBecomeTop.
            return;
        }

        // NPC loots send the row's NpcId and Level with mode 1; player loots send only the
        // PlayerId. Either way, the attacker goes into group slot 0 and the defender into slot 1.
        if (m_selectedLootFragmentEnemyCacheData.IsNpc)
        {
            HttpClient.LootFragmentNpc(m_ownFragmentKey, m_fragmentKey, m_selectedLootFragmentEnemyCacheData.NpcId, 
                m_selectedLootFragmentEnemyCacheData.Level, 1,
                delegate (JsonData jsonData)
                {
                    BattleFighterGroup attackFighterGroup = new BattleFighterGroup();
                    attackFighterGroup.Init(0);
                    attackFighterGroup.SetFromPlayerData(GameData.Instance.MyPlayerData, 0, 0, 0, 0, 0);
                    BattleFighterGroup defenceFighterGroup = new BattleFighterGroup();
                    defenceFighterGroup.Init(1);
                    // The defence is built from the NPC table index, the player's own
                    // lineupSlotCount and the row level, using playerInfo captured before the
                    // request.
                    defenceFighterGroup.SetFromLoofFragmentEnemyData(m_selectedLootFragmentEnemyCacheData.Name, m_selectedLootFragmentEnemyCacheData.NpcIndex, playerInfo.lineupSlotCount, m_selectedLootFragmentEnemyCacheData.Level);
                    BattleManager.Instance.SetFighterGroup(0, attackFighterGroup);
                    BattleManager.Instance.SetFighterGroup(1, defenceFighterGroup);
                    EnterBattle(jsonData, true);
                }
            );
        }
        else
        {
            HttpClient.LootFragment(m_ownFragmentKey, m_fragmentKey, m_selectedLootFragmentEnemyCacheData.PlayerId,
                delegate(JsonData jsonData)
                {
                    // A second request is needed because the defending group is built from
                    // EnemyPlayerData, which is only filled by this response.
                    HttpClient.GetPlayerByPlayerId(m_selectedLootFragmentEnemyCacheData.PlayerId,
                        delegate(JsonData innerJsonData)
                        {
                            GameData.Instance.EnemyPlayerData.UpdateAll(innerJsonData);

                            BattleFighterGroup attackFighterGroup = new BattleFighterGroup();
                            attackFighterGroup.Init(0);
                            attackFighterGroup.SetFromPlayerData(GameData.Instance.MyPlayerData, 0, 0, 0, 0, 0);
                            BattleFighterGroup defenceFighterGroup = new BattleFighterGroup();
                            defenceFighterGroup.Init(1);
                            defenceFighterGroup.SetFromPlayerData(GameData.Instance.EnemyPlayerData, 0, 0, 0, 0, 0);
                            BattleManager.Instance.SetFighterGroup(0, attackFighterGroup);
                            BattleManager.Instance.SetFighterGroup(1, defenceFighterGroup);
                            EnterBattle(jsonData, false);
                        }
                    );
                }
            );
        }
    }

    /// <summary>
    /// Mirrors DoLootFragment's selection and energy checks, with no hour check. It accepts only
    /// NPC rows, sends mode 2 instead of 1, and plays no battle: the response goes straight to the
    /// win scene.
    /// </summary>
    private void DoLootFragmentTenTimes()
    {
        if (m_selectedLootFragmentEnemyCacheData == null)
        {
            UIUtils.ShowPrompt(this, "please_select_loot_enemy");
            return;
        }

        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        if (playerInfo.pvpEnergy < 2)
        {
            PlayerItems playerItems = GameData.Instance.CurrentPlayerData.mPlayerItems;
            Item item = playerItems.GetItemByTypeId("210017");
            if (item == null)
            {
                item = Item.MakeDummyItem("210017");
            }

            if (item.Count <= 0)
            {
                UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["warning_get_pvp_energy"], item.GetName()), 
                    delegate 
                    {
                        Dictionary<string, object> data = new Dictionary<string, object>();
                        data["reinit"] = 1;
                        SceneManager.Instance.BackToAndChangeToScene("HomeScene", "BlackmarketBaseScene", null, data);
                    }, true);
            }
            else
            {
                UIUtils.ShowMessageBoxTwoButton(string.Format(TextData.Instance["warning_use_pvp_energy"], item.GetName(), item.Count),
                    delegate 
                    {
                        HttpClient.UsePvpEnergyItem(item.ItemKey,
                            delegate(JsonData jsonData)
                            {
                                SceneManager.Instance.PopScene(false);
                                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                            });
                    }, true);
            }
            return;
        }

        if (m_selectedLootFragmentEnemyCacheData.IsNpc)
        {
            HttpClient.LootFragmentNpc(m_ownFragmentKey, m_fragmentKey, m_selectedLootFragmentEnemyCacheData.NpcId,
                m_selectedLootFragmentEnemyCacheData.Level, 2,
                delegate (JsonData jsonData)
                {
                    // The level is read before UpdateAll so levelUp can compare; 19 before and 20
                    // after gives true.
                    int oldLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
                    GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                    // The presence of updateFragmentSelfList counts as success. In that case this
                    // scene is left before the win scene is pushed.
                    if (jsonData.Contains("updateFragmentSelfList"))
                    {
                        Britero.SceneManager.Instance.GoBack();
                    }
                    Dictionary<string, object> pushData = new Dictionary<string, object>();
                    pushData["resultList"] = jsonData["resultList"];
                    pushData["missileKey"] = m_missileKey;
                    pushData["engineKey"] = m_engineKey;
                    pushData["lootSuccess"] = jsonData.Contains("updateFragmentSelfList");
                    pushData["levelUp"] = GameData.Instance.CurrentPlayerData.mPlayerInfo.level > oldLevel;
                    Britero.SceneManager.Instance.PushScene("LootFragmentWinScene", null, pushData, true, false);
                }
            );
        }
        else
        {
            UIUtils.ShowPrompt(this, "can_not_loot_player_ten_times");
        }
    }

    /// <summary>
    /// NPC responses carry resultList and only its first entry drives the battle, while player
    /// responses carry a single result. oldLevel is taken now, because UpdateAll runs only in
    /// PlayEndCallback after playback.
    /// </summary>
    private void EnterBattle(JsonData jsonData, bool isNpc)
    {
        JsonData result = isNpc ? jsonData["resultList"][0] : jsonData["result"];
        int oldLevel = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;

        BattleManager.Instance.PlayEndCallback =
            delegate()
            {
                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                // On success, navigation returns to ChallengeHomeScene and switches to
                // LootFragmentBaseScene; otherwise it simply goes back one scene.
                if (jsonData.Contains("updateFragmentSelfList"))
                {
                    SceneManager.Instance.BackToAndChangeToScene("ChallengeHomeScene", "LootFragmentBaseScene");
                }
                else
                {
                    SceneManager.Instance.GoBack();
                }
                Dictionary<string, object> pushData = new Dictionary<string, object>();
                pushData["result"] = result;
                pushData["missileKey"] = m_missileKey;
                pushData["engineKey"] = m_engineKey;
                pushData["lootSuccess"] = jsonData.Contains("updateFragmentSelfList");
                pushData["levelUp"] = GameData.Instance.CurrentPlayerData.mPlayerInfo.level > oldLevel;
                SceneManager.Instance.PushScene("LootFragmentWinScene", null, pushData, true, false);
            };
        // The server's result value is inverted for SetServerComputeResult (0 becomes 1, anything
        // else becomes 0), while Star receives the raw value after the battle has been entered
        // with the server's seed.
        BattleManager.Instance.SetServerComputeResult((int)result["result"] == 0 ? 1 : 0, (int)result["battleDamage"]);
        BattleManager.Instance.EnterBattle((long)result["battleSeed"], BattleManager.BattleType.LootFragment);
        BattleManager.Instance.Star = (int)result["result"];
    }
}

/// <summary>
/// Every field defaults to a non-null empty value, so rows that leave fields unset still read
/// safely. PlayerId is set only on player rows, and NpcId and NpcIndex only on NPC rows.
/// </summary>
public class LootFragmentEnemyCacheData
{
    public LootFragmentEnemyCacheData()
    {
        Name = string.Empty;
        Level = 0;
        FighterKeys = new List<string>();
        IsNpc = false;
        PlayerId = string.Empty;
        NpcId = string.Empty;
        NpcIndex = 0;
    }

    public string Name { get; set; }
    public int Level { get; set; }
    public List<string> FighterKeys { get; set; }
    public bool IsNpc { get; set; }
    public string PlayerId { get; set; }
    public string NpcId { get; set; }
    public int NpcIndex { get; set; }
}
