/*
 * Runs one battle scene as a singleton: Awake finds scene nodes, lights, cameras and canvases by
 * name, and callers reach it through Instance. Callers set both sides with SetFighterGroup, then
 * call EnterBattle. Update then drives LoadRes one step per frame and calls StartBattle at step
 * 100. StartBattle runs BattleComputer, or scripted first-battle actions, and starts
 * BattleDirector. ExitBattle tears down fighters, map pieces and cached prefabs. The class also
 * checks results against the server and moves objects between camera layers.
 */
using UnityEngine;
using System;
using LitJson;
using Britero;

/// <summary>
/// 每场战斗的管理器
/// </summary>
public class BattleManager : MonoBehaviour
{
	public enum BattleType
	{
		Arena = 0,
		LootOil = 1,
		LootFragment = 2,
		Campaign = 3,
		BloodWar = 4,
		WorldBoss = 5,
		Replay = 6,
		FirstBattle = 7,
	}
	
	public enum SceneMode
	{
		Mode_VS,
		Mode_FullScreenAction,
	}

    /// <summary>
    /// Side indices 0 and 1 index every two-element per-side array here, such as
    /// m_battleFighterGroups, m_fighterGroups and m_fighterRow1.
    /// </summary>
    public const int kSideMy = 0;
    public const int kSideEnemy = 1;

    /// <summary>
    /// 我方层ID
    /// </summary>
    public const int kLayerMy = 9;

    /// <summary>
    /// 敌方层ID
    /// </summary>
    public const int kLayerEnemy = 10;

    /// <summary>
    /// 地图层ID
    /// </summary>
    public const int kLayerMap = 11;

    /// <summary>
    /// 技能动作层ID
    /// </summary>
    public const int kLayerAction = 12;

	/// <summary>
	/// 单例
	/// </summary>
	public static BattleManager Instance { get; private set; }

	/// <summary>
	/// Set in EnterBattle; SetupMap and CreateSideUI instantiate through it, so they rely on
	/// EnterBattle having run.
	/// </summary>
	public BattleScene mBattleScene { get; private set; }
	
	public BattleComputer Computer { get ; private set; }
	
	public BattleDirector Director { get ; private set; }
	
	/// <summary>
	/// 战斗场景根
	/// </summary>
	public GameObject m_battleSceneRoot;
	
	//Fighter节点
	private GameObject[] m_fighterGroups = new GameObject[2];
	
	/// <summary>
	/// Per-side Row1 node whose local z SetFighterGroup moves depending on which slots are
	/// occupied.
	/// </summary>
	private GameObject[] m_fighterRow1 = new GameObject[2];
	
	//combat node slot and position
	/// <summary>
	/// 我方战位1-8
	/// </summary>
	public GameObject[] m_groupMySlots = new GameObject[8];
	
	/// <summary>
	/// 敌方战位1-8
	/// </summary>
	public GameObject[] m_groupEnemySlots = new GameObject[8];
	
	//light nodes
	private Light m_myFighterLight;
	private Light m_myFighterLightDown;
	private Light m_enemyFighterLight;
	private Light m_enemyFighterLightDown;
	/// <summary>
	/// 战斗动作灯光
	/// </summary>
	private Light[] m_actionLights = new Light[3];

	/// <summary>
	/// 战场根节点
	/// </summary>
	public GameObject BattleSceneRoot 
	{
		get{ return m_battleSceneRoot; }
	}
	public Camera CameraMy { get; private set; }    //我方UI相机
	public Camera CameraEnemy { get; private set; } //敌方UI相机
	public GameObject CanvasMy { get; private set; }    //我方UI根节点
	public GameObject CanvasEnemy { get; private set; } //敌方UI根节点

	/// <summary>
	/// 是否显示战斗单位血条
	/// </summary>
	public bool IsShowFighterHpBar { get; set; }

    private BattleFighterGroup[] m_battleFighterGroups = new BattleFighterGroup[2];

    /// <summary>
    /// 双方战斗单位组
    /// </summary>
    public BattleFighterGroup[] BattleFighterGroups
    {
        get { return m_battleFighterGroups; }
    }

    /// <summary>
    /// 战斗结束回调
    /// </summary>
    public BattlePlayEndDelegate PlayEndCallback { get; set; }

    /// <summary>
    /// 当前战斗类型
    /// </summary>
    public BattleManager.BattleType CurrentBattleType { get; set; }

    /// <summary>
    /// 战役关卡类型
    /// </summary>
    public int CurrentLevelType { get; set; }

    /// <summary>
    /// 战役关卡获得星星
    /// </summary>
    public int Star { get; set; }

    /// <summary>
    /// 是否boss关卡
    /// </summary>
    public bool IsBossLevel { get; set; }
	
	/// <summary>
	/// 战场地图资源索引
	/// </summary>
	public int MapIndex { get; set; }

	/// <summary>
	/// 出场效果索引
	/// </summary>
	public int EnterActionIndex { get; private set; }
	
	/// <summary>
	/// Winning side and damage reported by the server; a damage value of -1 means no server result
	/// is waiting to be checked.
	/// </summary>
	private int m_serverWinSide;
	private int m_serverBattleDamage = -1;

	/// <summary>
	/// Loading progress: -1 is idle, 0–99 means LoadRes is still loading, and 100 or more means the
	/// battle has started.
	/// </summary>
	private int m_loadingStep;

    /// <summary>
    /// 地图三个方块
    /// </summary>
    private GameObject[] m_mapPatches = new GameObject[3];

	/// <summary>
	/// 地图节点
	/// </summary>
	private GameObject m_mapNode;

	/// <summary>
	/// Default z of Row1, read from my side only in Awake and reused for both sides.
	/// </summary>
	private float m_row1DefaultZ;

	private void Awake ()
	{
		Instance = this;
		Computer = new BattleComputer();
		Director = new BattleDirector();
		
		//Map
		m_mapPatches[0] = Scene.FindChildObject(m_battleSceneRoot, "patch1");
		m_mapPatches[1] = Scene.FindChildObject(m_battleSceneRoot, "patch2");
		m_mapPatches[2] = Scene.FindChildObject(m_battleSceneRoot, "patch3");
		
		//lights
		m_myFighterLight = Scene.FindChildObject(m_battleSceneRoot, "my_fighter_light").GetComponent<Light>();
		m_myFighterLightDown = Scene.FindChildObject(m_battleSceneRoot, "my_fighter_light_down").GetComponent<Light>();
		m_enemyFighterLight = Scene.FindChildObject(m_battleSceneRoot, "enemy_fighter_light").GetComponent<Light>();
		m_enemyFighterLightDown = Scene.FindChildObject(m_battleSceneRoot, "enemy_fighter_light_down").GetComponent<Light>();
		
		m_actionLights[0] = Scene.FindChildObject(m_battleSceneRoot, "action_light1").GetComponent<Light>();
		m_actionLights[1] = Scene.FindChildObject(m_battleSceneRoot, "action_light2").GetComponent<Light>();
		m_actionLights[2] = Scene.FindChildObject(m_battleSceneRoot, "action_light3").GetComponent<Light>();

		//fighters
		m_fighterGroups[0] = Scene.FindChildObject(m_battleSceneRoot, "MyFighters");
		m_fighterGroups[1] = Scene.FindChildObject(m_battleSceneRoot, "EnemyFighters");
		//slots
		for (int i = 0; i < m_groupMySlots.Length; i++)
		{
			// Slot objects are named fighter1 to fighter8, so array index i maps to the name with
			// i + 1.
			this.m_groupMySlots[i] = Scene.FindChildObject(m_fighterGroups[kSideMy], "fighter" + (i + 1));
			this.m_groupEnemySlots[i] = Scene.FindChildObject(m_fighterGroups[kSideEnemy], "fighter" + (i + 1));
		}	
		this.m_fighterRow1[kSideMy] = Scene.FindChildObject(m_fighterGroups[kSideMy], "Row1");
		this.m_fighterRow1[kSideEnemy] = Scene.FindChildObject(m_fighterGroups[kSideEnemy], "Row1");
		this.m_row1DefaultZ = m_fighterRow1[kSideMy].transform.localPosition.z;

		//Camera
		CameraMy = Scene.FindChildObject(m_fighterGroups[kSideMy], "MyCamera").GetComponent<Camera>();
		CameraEnemy = Scene.FindChildObject(m_fighterGroups[kSideEnemy], "EnemyCamera").GetComponent<Camera>();
		CanvasMy = Scene.FindChildObject(m_fighterGroups[kSideMy], "MyCanvas");
		CanvasEnemy = Scene.FindChildObject(m_fighterGroups[kSideEnemy], "EnemyCanvas");
		
		IsShowFighterHpBar = true;
		
		// Update does nothing until EnterBattle sets m_isNeedUpdate and step 0.
		m_loadingStep = -1;
		m_isNeedUpdate = false;
	}

	void Update()
	{
		if (!m_isNeedUpdate)
		{
			return;
		}

		// One LoadRes call per frame spreads loading over many frames; LoadRes may rewrite the
		// step through ref, and its final branch sets 99 so the increment lands exactly on 100.
		if (m_loadingStep >= 0 && m_loadingStep < 100)
		{
			LoadRes(ref m_loadingStep);
			++m_loadingStep;
			
			// Example: step 38 caches action 23, and step 39 falls into LoadRes's last branch and
			// becomes 99. The increment then makes 100, so the waiting indicator hides and the
			// battle starts on that same frame.
			if (m_loadingStep == 100)
			{
				UIUtils.HideWaiting();
                StartBattle();
			}
		}

        if (m_loadingStep >= 100)
        {
            //刷新战斗单位血量
			if (IsShowFighterHpBar && m_battleFighterGroups[kSideMy] != null && m_battleFighterGroups[kSideMy].GroupPlayer != null)
			{
	            m_battleFighterGroups[kSideMy].GroupPlayer.UpdateFighterUIs();
	            m_battleFighterGroups[kSideEnemy].GroupPlayer.UpdateFighterUIs();
			}
        }
	}
	
	//战场连接Lineup
	public void SetFighterGroup(int side, BattleFighterGroup bfg)
	{
	    // Replacing a side destroys its previous group first, so each side holds at most one live
	    // group.
	    if (m_battleFighterGroups[side] != null)
	    {
	        m_battleFighterGroups[side].Destroy();
	    }
		m_battleFighterGroups[side] = bfg;

		//determine row1 position
		Vector3 row1Pos = this.m_fighterRow1[side].transform.localPosition;
		// Counts occupied slots, and how many of them sit in slots 0–3, to decide where Row1 goes.
		int fighterCount = 0;
		int front4Count = 0;
		for (int i = 0; i < m_battleFighterGroups[side].GetFighterCount(); ++i)
		{
			BattleFighter bf = m_battleFighterGroups[side].GetBattleFighter(i);
			if (bf != null)
			{
				fighterCount++;
				if (i < 4)
				{
					front4Count++;
				}
			}
		}
		// When every fighter stands in slots 0–3, Row1 moves to z 0; otherwise it returns to the
		// default. Example: fighters in slots 0 and 2 give counts 2 and 2, so z becomes 0, while
		// one in slot 5 breaks the match. An empty group also gives 0 == 0 and z 0.
		if (fighterCount <= 4 && front4Count == fighterCount)
		{
			//根据站位设置行1位置, 为了实现联盟战斗
			this.m_fighterRow1[side].transform.localPosition = new Vector3(row1Pos.x, row1Pos.y, 0.0f);
		}
		else
		{
			this.m_fighterRow1[side].transform.localPosition = new Vector3(row1Pos.x, row1Pos.y, m_row1DefaultZ);
		}

        if (GameUtils.EnableLog)
        {
            GameUtils.Log("side=========" + side);
            // Missile powers of all the side's fighters are appended into one string and logged
            // once after the loop, while stats are logged per fighter.
            string fighterInfo = string.Empty;
            for (int i = 0, icount = bfg.GetFighterCount(); i < icount; ++i)
            {
                BattleFighter fighter = bfg.GetBattleFighter(i);
                if (fighter != null)
                {
                    BattleFighterData battleFighterData = fighter.FighterData;
                    var missileDatas = fighter.MissileDatas;

                    foreach (var missileData in missileDatas)
                    {
                        fighterInfo += "ms power" + missileData.Power + ",";
                    }
                    GameUtils.Log(string.Format("Attack={0},Defence={1},Hp={2},Energy={3}",battleFighterData.Attack,battleFighterData.Defence,battleFighterData.Hp,battleFighterData.Energy));
                }
            }
            GameUtils.Log(fighterInfo);
        }
	}
	//used for display lineup
	public BattleFighterGroup GetBattleFighterGroup(int side)
	{
	    // Returns null for a side whose group has not been set.
	    return m_battleFighterGroups[side];
	}
	
	private void ShowBattleScene()
	{
		m_battleSceneRoot.SetActive(true);
	}
	
	private void HideBattleScene()
	{
		m_battleSceneRoot.SetActive(false);
	}

	//释放战斗对象资源
	private void DestroyBattleFighterPlayers()
	{
		// Both sides must already have groups; ExitBattle calls this during teardown.
		m_battleFighterGroups[kSideMy].DestroyFighterPlayers();
		m_battleFighterGroups[kSideEnemy].DestroyFighterPlayers();
	}

	//加载地图资源
	private void SetupMap(string mapId)
	{
		// Map data is keyed by the string form of MapIndex. An unknown id logs an error and leaves
		// the previous skybox, fog and light settings in place.
		JsonData mapDatas = DataMgr.Instance.ClientMapData;
		if (!mapDatas.Contains(mapId))
		{
			GameUtils.LogError("can't find map data! mapId=" + mapId);
			return;
		}
		
		JsonData mapData = mapDatas[mapId];
		
		for (int i = 0; i < m_mapPatches.Length; i++)
		{
			// The same map prefab is instantiated under each of the three patch nodes and put on
			// the map layer.
			GameObject patch = mBattleScene.InstantiatePrefab(m_mapPatches[i], (string)mapData["map_prefab"], true);
			Scene.SetLayer(patch, kLayerMap);
		}
		
		Material skyboxMat = UnityEngine.Resources.Load((string)mapData["skybox_prefab"]) as Material;
		RenderSettings.skybox = skyboxMat;
		RenderSettings.fog = true;
		RenderSettings.fogMode = FogMode.Linear;
		// Fog is always linear from 500 to 900 units; only its color comes from the map data.
		RenderSettings.fogStartDistance = 500;
		RenderSettings.fogEndDistance = 900;
		string[] fogColor = ((string)mapData["fog_color"]).Split(',');
		// Colors are stored as "r,g,b" with 0–255 channels, each divided by 255. Example:
		// "255,51,0" gives (1, 0.2, 0).
		RenderSettings.fogColor = new Color(int.Parse(fogColor[0]) * 1.0f / 255,
		                                    int.Parse(fogColor[1]) * 1.0f / 255,
		                                    int.Parse(fogColor[2]) * 1.0f / 255);
		
		// Light entries carry a fourth field, the intensity, parsed as a float; the same values go
		// to both sides' lights.
		string[] fighterLight = ((string)mapData["fighter_light"]).Split(',');
		string[] fighterDownLight = ((string)mapData["fighter_down_light"]).Split(',');
		
		float red = int.Parse(fighterLight[0]) * 1.0f / 255;
		float green = int.Parse(fighterLight[1]) * 1.0f / 255;
		float blue = int.Parse(fighterLight[2]) * 1.0f / 255;
		float intensity = float.Parse(fighterLight[3]);
		m_myFighterLight.color = new Color(red, green, blue);
		m_myFighterLight.intensity = intensity;
		m_enemyFighterLight.color = new Color(red, green, blue);
		m_enemyFighterLight.intensity = intensity;
		
		red = int.Parse(fighterDownLight[0]) * 1.0f / 255;
		green = int.Parse(fighterDownLight[1]) * 1.0f / 255;
		blue = int.Parse(fighterDownLight[2]) * 1.0f / 255;
		intensity = float.Parse(fighterDownLight[3]);
		m_myFighterLightDown.color = new Color(red, green, blue);
		m_myFighterLightDown.intensity = intensity;
		m_enemyFighterLightDown.color = new Color(red, green, blue);
		m_enemyFighterLightDown.intensity = intensity;

		for (int i = 0; i < 3; ++i)
		{
			// Keys action_light1 to action_light3 map onto m_actionLights 0 to 2.
			string[] actionLight = ((string)mapData["action_light" + (i + 1)]).Split(',');
			red = int.Parse(actionLight[0]) * 1.0f / 255;
			green = int.Parse(actionLight[1]) * 1.0f / 255;
			blue = int.Parse(actionLight[2]) * 1.0f / 255;
			intensity = float.Parse(actionLight[3]);
			m_actionLights[i].color = new Color(red, green, blue);
			m_actionLights[i].intensity = intensity;
		}
	}

	// 加载动作资源
	public void LoadRes(ref int step)
	{
		// Step 0 sets the main camera to clear nothing and builds the map.
		if (step == 0)
		{
			UIUtils.SetMainCameraClearFlag(CameraClearFlags.Nothing);
			
			// The first battle always uses map 3. Campaign and replay keep whatever MapIndex was
			// set beforehand. Other types pick 0–3 at random, since the integer Range excludes its
			// upper bound.
			if (CurrentBattleType == BattleType.FirstBattle)
			{
				MapIndex = 3;
			}
			else if (CurrentBattleType != BattleType.Campaign &&
			         CurrentBattleType != BattleType.Replay)
			{
				MapIndex = UnityEngine.Random.Range(0, 4);
			}

			SetupMap(MapIndex.ToString());
		}
		else if (step == 1)
		{
			// Step 1 prepares mesh containers for both sides before individual fighter meshes load
			// in later steps.
			m_battleFighterGroups[kSideMy].GroupPlayer.SetupFighterMeshes(m_fighterGroups[kSideMy]);
			m_battleFighterGroups[kSideEnemy].GroupPlayer.SetupFighterMeshes(m_fighterGroups[kSideEnemy]);
		}
		else if (step >= 2 && step < 10)
		{
			// Steps 2–9 load my fighters' meshes one per frame, using slot index step − 2. Steps
			// past the group size, or empty slots, do nothing.
			int index = step - 2;
			int count = m_battleFighterGroups[kSideMy].GetFighterCount();
			if (index < count)
			{
				BattleFighter bf = m_battleFighterGroups[kSideMy].GetBattleFighter(index);
				if (bf != null)
				{
					bf.FighterPlayer.LoadFighterMesh();
				}
			}
		}
		else if (step >= 10 && step < 18)
		{
			// Steps 10–17 do the same for the enemy side, using slot index step − 10.
			int index = step - 10;
			int count = m_battleFighterGroups[kSideEnemy].GetFighterCount();
			if (index < count)
			{
				BattleFighter bf = m_battleFighterGroups[kSideEnemy].GetBattleFighter(index);
				if (bf != null)
				{
					bf.FighterPlayer.LoadFighterMesh();
				}
			}
		}
		else if (step == 18)
		{
			// Step 18 picks the entrance effect: boss levels use 3, and others choose 4 or 5 with
			// equal chance. The choice is kept in EnterActionIndex so ExitBattle frees the same
			// prefab.
			if (IsBossLevel)
			{
				EnterActionIndex = 3;
			}
			else
			{
				//随机两种出场效果
				if (UnityEngine.Random.Range(0, 100) < 50)
				{
					EnterActionIndex = 4;
				}
				else
				{
					EnterActionIndex = 5;
				}
			}
			CacheEnterAction(EnterActionIndex);
		}
        else if (step >= 19 && step < 19 + 20)
        {
            // Steps 19–38 cache attack actions 4–23: step 19 gives action 4 and step 38 gives
            // action 23, matching the range ExitBattle frees.
            int actionIndex = step - 19 + 4; //攻击动作编号是4-23
            CacheAction(actionIndex);
        }
        else
		{
			// Any later step ends loading by jumping to 99, which the caller's increment turns
			// into 100.
			step = 99;
		}
	}
	
	/// <summary>
	/// 加载出场效果资源
	/// </summary>
	/// <param name="actionIndex">Action index.</param>
	private void CacheEnterAction(int actionIndex)
	{
		// Loading through PrefabManager here fills its cache ahead of playback; the returned
		// prefab is not kept.
		PrefabManager.Instance.GetPrefab("3d/missile_actions/enter_" + actionIndex + "/enter_" + actionIndex);
	}
	
	/// <summary>
	/// 释放出场效果资源
	/// </summary>
	/// <param name="actionIndex">Action index.</param>
	private void FreeEnterActionCache(int actionIndex)
	{
		PrefabManager.Instance.FreePrefab("3d/missile_actions/enter_" + actionIndex + "/enter_" + actionIndex);
	}
	
	/// <summary>
	/// 加载战斗动作资源
	/// </summary>
	/// <param name="actionIndex">Action index.</param>
	private void CacheAction(int actionIndex)
	{
		PrefabManager.Instance.GetPrefab("3d/missile_actions/action_" + actionIndex + "/action_" + actionIndex);
	}
	
	/// <summary>
	/// 释放战斗动作资源
	/// </summary>
	/// <param name="actionIndex">Action index.</param>
	private void FreeActionCache(int actionIndex)
	{
		PrefabManager.Instance.FreePrefab("3d/missile_actions/action_" + actionIndex + "/action_" + actionIndex);
	}
	
	/// <summary>
	/// Sets the server compute result, 用于判断战斗结果是否与服务器相同
	/// </summary>
	/// <param name="serverWinSide">Server win side.</param>
	/// <param name="serverDamage">Server damage.</param>
	public void SetServerComputeResult(int serverWinSide, int serverDamage)
	{
		this.m_serverWinSide = serverWinSide;
		this.m_serverBattleDamage = serverDamage;
	}
	
	/// <summary>
	///  打印不同战斗结果..
	/// </summary>
	/// <param name="winSide">Win side.</param>
	/// <param name="attackSideTotalDamage">Attack side total damage.</param>
	public void CheckComputeResult(int winSide, int attackSideTotalDamage)
	{
		bool isError = false;
        // -1 means no server result was set, so the comparison is skipped.
        if (this.m_serverBattleDamage == -1)
        {
            return;
        }
		
		if ( winSide != m_serverWinSide )
        {
			isError = true;
			GameUtils.LogError("[battle] win side not match: server:" + m_serverWinSide);     
		}
        
		if (attackSideTotalDamage != m_serverBattleDamage)
        {
			isError = true;
			GameUtils.LogError("[battle] damage not match: server:" + m_serverBattleDamage + " client:" + attackSideTotalDamage);
        }
		
		if (isError)
		{
			var myLineup = m_battleFighterGroups[kSideMy].GetFighterDataJson();
			var enemyLineup = m_battleFighterGroups[kSideEnemy].GetFighterDataJson();
			// The debug payload is the random seed and both lineups, joined by '#'.
			string totalData = Computer.m_randomSeed + "#" + myLineup + "#"  + enemyLineup;
	        HttpClient.BattleDebug(totalData);
	    }

        // Resetting to -1 means each server result is compared at most once.
        m_serverBattleDamage = -1;
	}

	private bool m_isNeedUpdate;

	/// <summary>
	/// 加载战场资源
	/// </summary>
	public void EnterBattle(long randomSeed, BattleType battleType, bool isBossLevel = false)
	{
		CurrentBattleType = battleType;
		// -1 marks "no campaign level type" until SetCampaignLevelJsonData sets one.
		CurrentLevelType = -1;
		Star = 0;
		// The boss flag only counts for campaign battles and is cleared for every other type.
		IsBossLevel = CurrentBattleType == BattleType.Campaign && isBossLevel;
		m_isNeedUpdate = true;

		m_mapNode = Scene.FindChildObject(m_battleSceneRoot, "Map");
		
		SceneManager.Instance.FreeSceneGroup("fighter");

		SceneManager.Instance.ChangeToScene("BattleScene");
		mBattleScene = SceneManager.Instance.GetScene("BattleScene") as BattleScene;
		ShowBattleScene();
		// Computer is initialised with the groups set through SetFighterGroup, so both sides must
		// be set before this call.
		Computer.Init(m_battleFighterGroups[kSideMy], m_battleFighterGroups[kSideEnemy], randomSeed);
		
		// Step 0, together with m_isNeedUpdate, lets Update begin the frame-by-frame load.
		m_loadingStep = 0;
		//显示loading图标
		UIUtils.ShowWaiting();
	}
	
	/// <summary>
	/// 设置战役关卡数据
	/// </summary>
	/// <param name="data">Data.</param>
	public void SetCampaignLevelJsonData(JsonData data)
	{
		int victoryRequirement = (int)data["victory_requirement"];
		string[] victoryParams = ((string)data["victory_requirement_param"]).Split(',');
		// victory_requirement_param holds one or two comma-separated integers; a missing second
		// value stays 0, so "3" gives (3, 0) and "3,5" gives (3, 5).
		int victoryParam = int.Parse(victoryParams[0]);
		int victoryParam2 = 0;
		if (victoryParams.Length >= 2)
		{
			victoryParam2 = int.Parse(victoryParams[1]);
		}
		Computer.SetCampaignVictoryCondition(victoryRequirement, victoryParam, victoryParam2);
		
		CurrentLevelType = (int)data["type"];
	}
	
	public void StartBattle()
	{
		AudioManager.Instance.PlayBGM("battle");
		m_battleFighterGroups[kSideMy].GroupPlayer.SetupFighterUIs();
		m_battleFighterGroups[kSideEnemy].GroupPlayer.SetupFighterUIs();
		m_battleFighterGroups[kSideMy].GroupPlayer.SwitchFighterHpBars( this.IsShowFighterHpBar );
		m_battleFighterGroups[kSideEnemy].GroupPlayer.SwitchFighterHpBars( this.IsShowFighterHpBar );
		// The first battle plays scripted actions from the director instead of a battle computed
		// by BattleComputer.
		if (CurrentBattleType == BattleType.FirstBattle)
		{
			Director.FillFirstBattleAttackActions();
		}
		else
		{
			Computer.Run();
		}
		Director.Start();
	}
	
	public void ExitBattle()
	{
		// Stopping updates first keeps Update from refreshing HP bars on players destroyed below.
		m_isNeedUpdate = false;
		UIUtils.SetMainCameraClearFlag(CameraClearFlags.SolidColor);
		Director.Clear();
		HideBattleScene();
		DestroyBattleFighterPlayers();
		Scene.RemoveAllChildren(CanvasMy);
		Scene.RemoveAllChildren(CanvasEnemy);
		
		SceneManager.Instance.FreeSceneGroup("battle");
		for (int i = 0; i < m_mapPatches.Length; ++i)
		{
			Scene.RemoveAllChildren(m_mapPatches[i]);
		}
		
		// Frees the entrance effect chosen during loading and action prefabs 4–23, the same set
		// LoadRes cached.
		FreeEnterActionCache(EnterActionIndex);
		for (int i = 4; i <= 23; ++i) //攻击动作编号是4-23
		{
			FreeActionCache(i);
		}
		
		// The end callback runs only after all battle resources are released.
		if (PlayEndCallback != null)
		{
			PlayEndCallback();
		}
		AudioManager.Instance.PlayBGM("BGMusic");
	}
	
	/// <summary>
	/// 渲染器（用于展示战斗单位）开关
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	private void EnableRenderer(GameObject obj, bool enable)
	{
		// Passing true includes inactive children, so renderers under disabled objects are
		// switched too.
		Renderer[] renderers = obj.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer renderer in renderers)
		{
			renderer.enabled = enable;
		}
	}
	
	private void EnableAnimator(GameObject obj, bool enable)
	{
		Animator[] animators = obj.GetComponentsInChildren<Animator>(true);
		foreach (Animator animator in animators)
		{
			animator.enabled = enable;
		}
	}

	/// <summary>
	/// 切换战场模式
	/// </summary>
	/// <param name="mode">Mode.</param>
	public void SetSceneMode(SceneMode mode)
	{
		// Full-screen action hides both sides' fighters by disabling renderers and animators, and
		// hides the map; VS mode turns all of them back on.
		switch (mode)
		{
			case SceneMode.Mode_VS:
			EnableRenderer(m_fighterGroups[kSideMy], true);
			EnableRenderer(m_fighterGroups[kSideEnemy], true);
			EnableAnimator(m_fighterGroups[kSideMy], true);
			EnableAnimator(m_fighterGroups[kSideEnemy], true);
			m_mapNode.SetActive(true);
			break;
			case SceneMode.Mode_FullScreenAction:
			EnableRenderer(m_fighterGroups[kSideMy], false);
			EnableRenderer(m_fighterGroups[kSideEnemy], false);
			EnableAnimator(m_fighterGroups[kSideMy], false);
			EnableAnimator(m_fighterGroups[kSideEnemy], false);
			m_mapNode.SetActive(false);
			break;
		}
	}

    public void SkipBattle()
    {
        Director.SkipBattle();
    }
	
	/// <summary>
	/// 创建我方或敌方界面元素
	/// </summary>
	/// <returns>The side UI.</returns>
	public GameObject CreateSideUI(int side, string prefabPath)
	{
		GameObject canvas = side == kSideMy ? CanvasMy : CanvasEnemy;
		// UI is parented under the side's canvas; PlaceSideUIOnWorld then positions it.
		GameObject newObject = mBattleScene.InstantiatePrefab(canvas, prefabPath, false);
		return newObject;
	}
	
	/// <summary>
	/// 放置我方或敌方界面元素到世界坐标
	/// </summary>
	/// <param name="uiObj">User interface object.</param>
	/// <param name="side">Side.</param>
	/// <param name="pos">Position.</param>
	public void PlaceSideUIOnWorld(GameObject uiObj, int side, Vector3 pos)
	{
		Camera targetCamera = side == kSideMy ? CameraMy : CameraEnemy;
		GameObject canvas = side == kSideMy ? CanvasMy : CanvasEnemy;
		// The layer decides which side camera renders the element, and the world position is
		// converted to the canvas through that same camera.
		Scene.SetLayer(uiObj, side == kSideMy ? BattleManager.kLayerMy : BattleManager.kLayerEnemy);
		RectTransform uiTransform = uiObj.GetComponent<RectTransform>();
		UIUtils.SetUIPosFromWorldPos(uiTransform, targetCamera, canvas, pos);
	}

    public void OnSwitchShowHp()
    {
        // Both sides' bars follow the single toggled flag, so they always switch together.
        IsShowFighterHpBar = !IsShowFighterHpBar;
        m_battleFighterGroups[kSideMy].GroupPlayer.SwitchFighterHpBars(IsShowFighterHpBar);
        m_battleFighterGroups[kSideEnemy].GroupPlayer.SwitchFighterHpBars(IsShowFighterHpBar);
    }

    public void SetFighterLayerAction(BattleFighter bf)
    {
        // Puts the fighter mesh on the action layer; ResetFighterLayer moves it back to its side's
        // layer.
        Scene.SetLayer(bf.FighterPlayer.FighterMesh, kLayerAction);
    }

    public void ResetFighterLayer(BattleFighter bf)
    {
        Scene.SetLayer(bf.FighterPlayer.FighterMesh, bf.Side == kSideMy ? BattleManager.kLayerMy : BattleManager.kLayerEnemy);
    }

    public void SetMissileLayerAction(GameObject missileInstance)
    {
        Scene.SetLayer(missileInstance, kLayerAction);
    }
}
