/*
 * Drives the home hub screen. Create builds the page from a prefab, points each button at a scene
 * change or prompt, and maps four badge types to the "img_prompt_effect" child under their
 * buttons. Enter plays music, switches the camera to Depth clearing, starts a cinematic and adds
 * the shared top bars before RefreshData. RefreshData shows the player's name, level, VIP and XP
 * bar, sets the open-server gift visibility, and then runs UpdateRedDots. Every badge is
 * recomputed from GameData each time. Exit stops the cinematic and restores SolidColor clearing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

public class HomeScene : Scene
{
    /// <summary>
    /// Keys of m_redPoints; each one names the badge object under one button.
    /// </summary>
    private enum RedPointType
    {
        RP_Mail,
        RP_Activity,
        RP_Blackmarket,
        RP_Lineup,
    }

	private Text m_txtName;
	private Text m_txtLevel;
	private Slider m_sliderXp;
	private Text m_txtXp;
	private Text m_txtVipLevel;
    private Button m_btnEquip;
	private Button m_btnMissile;
	private Button m_btnFighter;
	private Button m_btnResearch;
	private Button m_btnBag;
	private Button m_btnGallery;
	private Button m_btnEmail;
    private Button m_btnSetting;
    private Button m_btnActivity;
    private Button m_btnNotice;
    private Button m_btnLineup;
    private Button m_btnBlackmarket;
    private Button m_btnCampaign;
    private Button m_btnChallenge;
    private Button m_btnLeague;

    /// <summary>
    /// The effect shows while a new-server award can be taken; the button hides once all of those
    /// awards are finished.
    /// </summary>
    private GameObject m_effOpenServerGift;
    private Button m_btnOpenServerGift;

    public HomeScene()
    {
		// Cached in "global", unlike the popup scenes that free "temp".
		CacheGroupName = "global";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Home/HomePage");

		m_txtName = FindChildObject("txt_name").GetComponent<Text>();
		m_txtLevel = FindChildObject("txt_level").GetComponent<Text>();
		m_sliderXp = FindChildObject("slider_xp").GetComponent<Slider>();
		m_txtXp = FindChildObject("txt_xp").GetComponent<Text>();
		m_txtVipLevel = FindChildObject("txt_vip_level").GetComponent<Text>();
        m_btnEquip = FindChildObject("btn_equipment").GetComponent<Button>();
		m_btnMissile = FindChildObject("btn_missile").GetComponent<Button>();
		m_btnFighter = FindChildObject("btn_fighter").GetComponent<Button>();
		m_btnResearch = FindChildObject("btn_research").GetComponent<Button>();
        m_btnBag = FindChildObject("btn_bag").GetComponent<Button>(); 
        m_btnGallery = FindChildObject("btn_gallery").GetComponent<Button>();
        m_btnEmail = FindChildObject("btn_email").GetComponent<Button>();
        m_btnActivity = FindChildObject("btn_activity").GetComponent<Button>();
        m_btnSetting = FindChildObject("btn_setting").GetComponent<Button>();
        m_btnNotice = FindChildObject("btn_notice").GetComponent<Button>();
        m_btnLineup = FindChildObject("btn_lineup").GetComponent<Button>();
        m_btnBlackmarket = FindChildObject("btn_blackmarket").GetComponent<Button>();
        m_btnCampaign = FindChildObject("btn_campaign").GetComponent<Button>();
        m_btnChallenge = FindChildObject("btn_challenge").GetComponent<Button>();
        m_btnLeague = FindChildObject("btn_league").GetComponent<Button>();
        m_effOpenServerGift = FindChildObject("img_open_server_gift_effect");
        m_btnOpenServerGift = FindChildObject("btn_open_server_gift").GetComponent<Button>();

        AddButtonAction(m_btnGallery, OnGallery);
        AddButtonAction(m_btnOpenServerGift, OnOpenServerGift);
        AddButtonAction(m_btnNotice, delegate()
        {
            SceneManager.Instance.PushScene("NoticeScene");
        });
        AddButtonAction(m_btnFighter, OnFighter);
		AddButtonAction(m_btnMissile, OnMissile);
		AddButtonAction(m_btnEquip, OnEquipment);
		AddButtonAction(m_btnBag, OnBag);
		AddButtonAction(m_btnResearch, OnResearch);
		AddButtonAction(m_btnEmail, OnMessage);
        AddButtonAction(m_btnActivity, OnActivity);
        AddButtonAction(m_btnSetting, OnSetting);
        AddButtonAction(m_btnLineup, OnLinup);
        AddButtonAction(m_btnBlackmarket, OnBlackmarket);
        AddButtonAction(m_btnCampaign, OnCampaign);
        AddButtonAction(m_btnChallenge, OnChallenge);
        // League has no scene; it only shows a "not opened" prompt.
        AddButtonAction(m_btnLeague, delegate()
        {
            UIUtils.ShowPromptMessage(this, TextData.Instance["not_opened_pls_wait"]);
        });

        // Create must run before any refresh, because the update methods index all four keys and a
        // missing key throws KeyNotFoundException. Add also throws on a duplicate key, so Create
        // can run only once per instance.
        m_redPoints.Add(RedPointType.RP_Mail, FindChildObject(m_btnEmail.gameObject, "img_prompt_effect"));
        m_redPoints.Add(RedPointType.RP_Activity, FindChildObject(m_btnActivity.gameObject, "img_prompt_effect"));
        m_redPoints.Add(RedPointType.RP_Blackmarket, FindChildObject(m_btnBlackmarket.gameObject, "img_prompt_effect"));
        m_redPoints.Add(RedPointType.RP_Lineup, FindChildObject(m_btnLineup.gameObject, "img_prompt_effect"));

        return RootObject;
    }

    /// <summary>
    /// Initialised once with the instance and filled in Create.
    /// </summary>
    private Dictionary<RedPointType, GameObject> m_redPoints = new Dictionary<RedPointType, GameObject>();

    public void RefreshData()
    {
        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;

		m_txtName.text = playerInfo.nickName;
		// Prepending string.Empty turns the int level into text.
		m_txtLevel.text = string.Empty + playerInfo.level;
		m_txtVipLevel.text = string.Format("{0}{1}", TextData.Instance["vip"], playerInfo.vip);

        LitJson.JsonData playerLevelExps = DataMgr.Instance.PlayerLevelExps;
        // This is the XP threshold of the current level, the start of the bar.
        long lastLevelExp = DataMgr.Instance.GetPlayerLevelExp(playerInfo.level);
        long nextLevelExp = 0;
        // When the level is at or above the table size there is no next threshold, so the current
        // exp is used as the target and the text reads "exp / exp".
        if (playerInfo.level >= playerLevelExps.Count)
        {
            nextLevelExp = playerInfo.exp;
        }
        else
        {
            nextLevelExp = DataMgr.Instance.GetPlayerLevelExp(playerInfo.level + 1);
        }
        
        // The casts make this float division rather than integer division. For example, a
        // threshold of 1000, a next level at 1500 and exp of 1250 give 250 / 500 = 0.5.
        float per =  (float)(playerInfo.exp - lastLevelExp) / (nextLevelExp - lastLevelExp);
        m_sliderXp.value = per;
        m_txtXp.text = string.Format("{0} / {1}", playerInfo.exp, nextLevelExp);
        
        PlayerActivity playerActivity = GameData.Instance.MyPlayerData.mPlayerActivity;
        m_effOpenServerGift.SetActive(playerActivity.CanGetNewServerAward());
        m_btnOpenServerGift.gameObject.SetActive(!playerActivity.IsAllNewServerAwardFinish());

        UpdateRedDots();
    }

    /// <summary>
    /// Activity and mail badges come first, then black market and lineup. The four are independent,
    /// so their order does not change the result.
    /// </summary>
    public void UpdateRedDots()
    {
        UpdateRedPointActivity();
        UpdateRedPointMail();

        PlayerStoreFighter playerStoreFighter = GameData.Instance.CurrentPlayerData.mPlayerStoreFighter;
        System.DateTime now = Britero.Core.Watch.Instance.Now;
        System.DateTime nextDailyCountResetTime0 = playerStoreFighter.NextDailyCountResetTime0;
        System.DateTime nextStartTime0 = playerStoreFighter.NextStartTime0;
        System.DateTime nextStartTime1 = playerStoreFighter.NextStartTime1;
        System.DateTime nextStartTime2 = playerStoreFighter.NextStartTime2;
        // The badge shows if the daily reset time has passed, if slot 0 has started and
        // DailyCount0 is above zero, or if slot 1 or slot 2 has started. Only slot 0 also needs a
        // remaining count.
        m_redPoints[RedPointType.RP_Blackmarket].SetActive(
            nextDailyCountResetTime0 < now 
            || (nextStartTime0 < now && playerStoreFighter.DailyCount0 > 0)
            || nextStartTime1 < now 
            || nextStartTime2 < now);

        PlayerLineupSlots playerLineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots;
        List<LineupSlot> lineupSlots = playerLineupSlots.LineupSlots;

        // The result starts true only when both an empty slot and a usable fighter exist. The loop
        // below runs only while the result is false and stops after the first slot that makes it
        // true.
        bool result = UIUtils.CheckEmptyLineupSlot() && UIUtils.CheckUsableFighter();
        for (int i = 0; i < lineupSlots.Count && result == false; ++i)
        {
            // Only slots that hold a fighter are checked; a null or empty fighter id skips the
            // slot.
            if (lineupSlots[i].FighterId != null && lineupSlots[i].FighterId != string.Empty)
            {
                // Each empty part is tested in turn, and the running result is passed in and
                // replaced. Equipment kinds 0, 1 and 2 match the cannon, coat and armor ids.
                if (lineupSlots[i].Missile2Id == string.Empty) result = UIUtils.CheckUsableMissile(result, lineupSlots[i].Missile1Id);
                if (lineupSlots[i].CannonId == string.Empty) result = UIUtils.CheckUsableEquipment(result, 0);
                if (lineupSlots[i].CoatId == string.Empty) result = UIUtils.CheckUsableEquipment(result, 1);
                if (lineupSlots[i].ArmorId == string.Empty) result = UIUtils.CheckUsableEquipment(result, 2);
            }
        }
        m_redPoints[RedPointType.RP_Lineup].SetActive(result);
    }

    /// <summary>
    /// The checks run in a fixed order, and the first one that holds shows the badge and returns: a
    /// supply state of 1, not signed in, a level-up award, a new-server award, then a usable daily
    /// task. If none holds, the badge is hidden.
    /// </summary>
    public void UpdateRedPointActivity()
    {
        GameObject redPoint = m_redPoints[RedPointType.RP_Activity];
        
        PlayerActivity playerActivity = GameData.Instance.MyPlayerData.mPlayerActivity;
        
        int state = ActivityGetSupplies.CheckActivityGetSupplyState();
        // Only state 1 counts; every other value falls through to the later checks.
        bool hasNoReceiveGift = (state == 1);
        if (hasNoReceiveGift)
        {
            redPoint.SetActive(true);
            return;
        }
        
        if (playerActivity.HasSignIn() == false)
        {
            redPoint.SetActive(true);
            return;
        }

        int level = GameData.Instance.MyPlayerData.mPlayerInfo.level;
        if (playerActivity.CanGetLevelUpAward(level))
        {
            redPoint.SetActive(true);
            return;
        }
        
        if (playerActivity.CanGetNewServerAward())
        {
            redPoint.SetActive(true);
            return;
        }
        
        if (UIUtils.CheckUsableDailyTask())
        {
            redPoint.SetActive(true);
            return;
        }
        
        redPoint.SetActive(false);
    }

    /// <summary>
    /// The mail badge shows for a claimable award or a readable system mail, checked in that order;
    /// otherwise it is hidden.
    /// </summary>
    public void UpdateRedPointMail()
    {
        GameObject redPoint = m_redPoints[RedPointType.RP_Mail];
        
        PlayerMails playerMails = GameData.Instance.MyPlayerData.mPlayerMails;
        if (playerMails.CanReceiveAward)
        {
            redPoint.SetActive(true);
            return;
        }
        
        if (playerMails.CanReadSysMail)
        {
            redPoint.SetActive(true);
            return;
        }
        
        redPoint.SetActive(false);
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        AudioManager.Instance.PlayBGM("BGMusic");

        // Set before base.Enter; Exit puts SolidColor back. Changing one side without the other
        // leaves the camera in Depth mode after leaving.
        UIUtils.SetMainCameraClearFlag(CameraClearFlags.Depth);
        base.Enter(option, data);

        CinematicPlayer.Instance.Play(this, "3d/missile_actions/manushow_1/menushow_1");
        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        // Runs last, after the shared bars are added.
        RefreshData();
    }

    /// <summary>
    /// Refreshes on every return to the top, whatever needRefresh says.
    /// </summary>
    public override void OnBecomeTop(bool needRefresh)
    {
        RefreshData();
    }

    public override void Exit()
    {
        CinematicPlayer.Instance.Stop();

        UIUtils.SetMainCameraClearFlag(CameraClearFlags.SolidColor);
        m_anim.SetTrigger("out");
    }

    public override void DidIn()
    {

    }

    public override void DidOut()
    {
        Hide();
    }

	private void OnFighter()
	{
		SceneManager.Instance.ChangeToScene("FighterListScene");
	}

	private void OnMissile()
	{
		SceneManager.Instance.ChangeToScene("MissileListScene");
	}

    private void OnEquipment()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        // "reinit" 0 is passed to the list scenes here and in the handlers below; the target scene
        // reads it.
        data["reinit"] = 0;
        SceneManager.Instance.ChangeToScene("EquipmentListScene", null, data);
	}

    private void OnLinup()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["reinit"] = 0;
        SceneManager.Instance.ChangeToScene("LineupBaseScene", null, data);
    }

	private void OnResearch()
	{
        // Research goes through UIUtils with this scene instead of a direct scene change.
        UIUtils.EnterResearch(this);
    }
	
    private void OnBlackmarket()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["reinit"] = 0;
        SceneManager.Instance.ChangeToScene("BlackmarketBaseScene", null, data);
    }

	private void OnCampaign()
	{
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["reinit"] = 0;
        SceneManager.Instance.ChangeToScene("CampaignChooseChapterScene", null, data);
	}

    private void OnChallenge()
    {
        SceneManager.Instance.ChangeToScene("ChallengeHomeScene");
    }

	private void OnMessage()
	{
        SceneManager.Instance.ChangeToScene("MessageScene");
	}

    private void OnActivity()
    {
        SceneManager.Instance.ChangeToScene("ActivityBaseScene");
    }

	private void OnBag()
	{
        SceneManager.Instance.ChangeToScene("BagScene");
	}

	private void OnSetting()
	{
        SceneManager.Instance.ChangeToScene("SettingScene");
	}

    private void OnGallery()
	{
        SceneManager.Instance.ChangeToScene("GalleryScene");
    }

    private void OnOpenServerGift()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        // The same ActivityBaseScene as OnActivity, but with "reinit" 3 instead of no data.
        data["reinit"] = 3;
        SceneManager.Instance.ChangeToScene("ActivityBaseScene", null, data);
    }
}
