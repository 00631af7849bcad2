/*
 * Runs the battle screen's interface. It builds the UI from a prefab, switches between a loading
 * view, a versus panel and an action panel, and offers setters that battle code calls to show
 * names, momentum, hit points, rounds and missiles. Enter and ChangeState write to child
 * components that Create caches, so Create has to run first. The skip button is gated in two ways:
 * m_skipRound and m_forceSkip decide only whether the button looks active, while the click handler
 * reruns the per-battle-type checks before it calls SkipBattle. Speed changes set the global
 * Time.timeScale and are saved for each user.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Britero;
using PlayerPrefs = UnityEngine.PlayerPrefs;

public class BattleScene : Scene
{
    /// <summary>
    /// Stages of the screen. State_Uninit is the default value of m_uiState, so the first switch to
    /// Loading is never ignored as a repeat.
    /// </summary>
    public enum UIState
    {
        State_Uninit = 0,
        State_Loading, State_VS, State_Action
    }

    private GameObject m_loadingBg;

    private GameObject m_panVs;

    private GameObject m_panAction;

    private Text m_txtSwitchHp;

    private Button m_btnSkip;
    private Button m_btnSpeed;
    private Button m_btnHp;

    private Image m_imgSkip;
    private Text m_txtNickNameA;
    private Text m_txtNickNameB;
    private Text m_txtMomentumA;
    private Text m_txtMomentumB;
    private Slider m_sliderHpA;
    private Slider m_sliderHpB;
    private Text m_txtSkip;

    private Text m_txtSpeed;
    private Text m_txtRound;
    private Text m_txtRoundMax;
    /// <summary>
    /// The last value passed to SetRound. The skip click handler compares it with the round limit
    /// from the server config.
    /// </summary>
    private int m_roundNumber;

    private Text m_txtMissileNameA;
    private Text m_txtMissileNameB;
    private Image m_imgMissileA;
    private Image m_imgMissileB;

    /// <summary>
    /// Battle speed multiplier. OnSpeedButton cycles it through 1, 2 and 4, and RefreshSpeedButton
    /// copies it into Time.timeScale.
    /// </summary>
    private int m_currentSpeed = 1;

    private GameObject m_loadingHint;
    private Text m_txtHint;
    /// <summary>
    /// Changed only through SetForceSkip, which ORs into it, so once it is true it stays true for
    /// the life of this object.
    /// </summary>
    private bool m_forceSkip;

    /// <summary>
    /// The round that SetRound must pass before it shows the skip button as active. A value of 0
    /// means SetRound(1) already does.
    /// </summary>
    private int m_skipRound;
    private UIState m_uiState;

    public BattleScene()
    {
        CacheGroupName = "battle";
    }

    public override GameObject Create()
    {
        // Each lookup below expects a child with that name in the prefab. Enter, ChangeState and
        // the setters reuse these cached components.
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Battle/battle_ui");
        
        m_btnSpeed = this.FindChildObject("btn_speed").GetComponent<Button>();
        m_btnSkip = this.FindChildObject("btn_skip_battle").GetComponent<Button>();
        m_btnHp = this.FindChildObject("btn_show_hp").GetComponent<Button>();
        m_imgSkip = this.FindChildObject("btn_skip_battle").GetComponent<Image>();

        m_txtSwitchHp = this.FindChildObject("txt_switch_hp").GetComponent<Text>();

        m_panVs = this.FindChildObject("pan_vs");

        m_panAction = this.FindChildObject("pan_action");

        m_txtSkip = this.FindChildObject("str_skip_battle").GetComponent<Text>();
        m_txtSpeed = this.FindChildObject("txt_speed").GetComponent<Text>();
        m_txtRound = this.FindChildObject("txt_round").GetComponent<Text>();
        m_txtRoundMax = this.FindChildObject("txt_round_max").GetComponent<Text>();
        m_txtNickNameA = this.FindChildObject("txt_name_a").GetComponent<Text>();
        m_txtNickNameB = this.FindChildObject("txt_name_b").GetComponent<Text>();
        m_txtMomentumA = this.FindChildObject("txt_point_a").GetComponent<Text>();
        m_txtMomentumB = this.FindChildObject("txt_point_b").GetComponent<Text>();
        m_sliderHpA = this.FindChildObject("slider_hp_a").GetComponent<Slider>();
        m_sliderHpB = this.FindChildObject("slider_hp_b").GetComponent<Slider>();

        m_txtMissileNameA = this.FindChildObject("txt_missile_name_a").GetComponent<Text>();
        m_txtMissileNameB = this.FindChildObject("txt_missile_name_b").GetComponent<Text>();

        GameObject missileNameA = this.FindChildObject("pan_missile_name_a");
        GameObject missileNameB = this.FindChildObject("pan_missile_name_b");
        m_imgMissileA = FindChildObject(missileNameA, "missile").GetComponent<Image>();
        m_imgMissileB = FindChildObject(missileNameB, "missile").GetComponent<Image>();

        AddButtonAction(m_btnSpeed, OnSpeedButton, true);

        // Eligibility is checked again on every press, because the button's grey look is only
        // visual. A press that fails every test does nothing.
        AddButtonAction(m_btnSkip, () =>
                        {
                            bool IfSkip = false;
                            switch (BattleManager.Instance.CurrentBattleType)
                            {
                                case BattleManager.BattleType.Arena:
                                    // PvP types allow a skip once the current round is past the
                                    // configured round, or earlier with the VIP unlock. For
                                    // example, with a configured 3, rounds 1 to 3 need the unlock
                                    // and round 4 does not.
                                    IfSkip = m_roundNumber > (Int32)DataMgr.Instance.GameServerConfig["the_round_can_skip_in_pvp_battle"] ||
                                            UIUtils.CheckVipUnlocked(this, DataMgr.VipUnlockType.SkipArena);
                                    break;

                                case BattleManager.BattleType.LootOil:
                                    IfSkip = m_roundNumber > (Int32)DataMgr.Instance.GameServerConfig["the_round_can_skip_in_pvp_battle"] ||
                                            UIUtils.CheckVipUnlocked(this, DataMgr.VipUnlockType.SkipLootOil);
                                    break;

                                case BattleManager.BattleType.LootFragment:
                                    IfSkip = m_roundNumber > (Int32)DataMgr.Instance.GameServerConfig["the_round_can_skip_in_pvp_battle"] ||
                                            UIUtils.CheckVipUnlocked(this, DataMgr.VipUnlockType.SkipLootFragment);
                                    break;

                                case BattleManager.BattleType.Campaign:
                                    PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
                                    // Campaign ignores the round count. Only the flag raised in
                                    // Enter or a passed level-and-VIP unlock lets it skip.
                                    IfSkip = m_forceSkip || UIUtils.CheckLevelAndVipUnlocked(this, DataMgr.LevelUnlockType.SkipCampaign, DataMgr.VipUnlockType.SkipCampaign);
                                    break;

                                case BattleManager.BattleType.BloodWar:
                                    PlayerBloodWarState playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
                                    // Blood war adds a third route: a level at or below the
                                    // player's LevelSkip can always be skipped.
                                    IfSkip = m_roundNumber > (Int32)DataMgr.Instance.GameServerConfig["the_round_can_skip_in_blood_war_battle"] ||
                                                playerBloodWarState.BattleLevelCurrent <= playerBloodWarState.LevelSkip ||
                                                UIUtils.CheckLevelAndVipUnlocked(this, DataMgr.LevelUnlockType.SkipBloodWar, DataMgr.VipUnlockType.SkipBloodWar);
                                    break;
                                case BattleManager.BattleType.WorldBoss:
                                    IfSkip = true;
                                    break;
                                case BattleManager.BattleType.Replay:
                                    IfSkip = true;
                                    break;
                                // Other battle types leave IfSkip false, so the press is ignored.
                                default:
                                    break;

                            }

                            if (IfSkip)
                            {
                                BattleManager.Instance.SkipBattle();

                            }
                        }, true);

        AddButtonAction(m_btnHp, OnSwitchShowHp, true);

        // m_skipRound copies the round rules of the click handler, but only for the button's look.
        if (BattleManager.BattleType.Arena == BattleManager.Instance.CurrentBattleType
                || BattleManager.Instance.CurrentBattleType == BattleManager.BattleType.LootOil
                || BattleManager.Instance.CurrentBattleType == BattleManager.BattleType.LootFragment)
        {
            m_skipRound = (Int32)DataMgr.Instance.GameServerConfig["the_round_can_skip_in_pvp_battle"];
        }
        else if (BattleManager.Instance.CurrentBattleType == BattleManager.BattleType.BloodWar)
        {
            m_skipRound = (Int32)DataMgr.Instance.GameServerConfig["the_round_can_skip_in_blood_war_battle"];
        }
        else if (BattleManager.Instance.CurrentBattleType == BattleManager.BattleType.Campaign)
        {
            // Campaign uses 999 so that rounds never un-grey the button. m_forceSkip starts false
            // and is raised only through SetForceSkip, so here it is 0 only if the flag was
            // already true when Create ran.
            m_skipRound = m_forceSkip ? 0 : 999;
        }
        else
        {
            m_skipRound = 0;
        }

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // The loading background and hint are created on every Enter and destroyed when
        // ChangeState leaves Loading. They must exist before the ChangeState below writes the hint
        // text.
        m_loadingBg = InstantiatePrefab(RootObject, "UI/Background/Background_test", true);
        m_loadingHint = InstantiatePrefab(RootObject, "UI/Battle/loading_hint", true);
        m_txtHint = m_loadingHint.GetComponent<Text>();

        // The round cap shown is fixed text and is not read from any config value.
        m_txtRoundMax.text = "/30";
        ChangeState(UIState.State_Loading);
        // SetRound(1) runs before SetForceSkip, so the forced state wins. With m_skipRound 0,
        // round 1 un-greys the button, then SetForceSkip(false) greys it again until SetRound(2).
        SetRound(1);

        SetSwitchHpText();

        // These are the click handler's tests without the round condition, passing null instead of
        // the scene. A true result un-greys the skip button from the start.
        switch (BattleManager.Instance.CurrentBattleType)
        {
            case BattleManager.BattleType.Arena:
                SetForceSkip(UIUtils.CheckVipUnlocked(null, DataMgr.VipUnlockType.SkipArena));
                break;

            case BattleManager.BattleType.LootOil:
                SetForceSkip(UIUtils.CheckVipUnlocked(null, DataMgr.VipUnlockType.SkipLootOil));
                break;

            case BattleManager.BattleType.LootFragment:
                SetForceSkip(UIUtils.CheckVipUnlocked(null, DataMgr.VipUnlockType.SkipLootFragment));
                break;

            case BattleManager.BattleType.Campaign:
                SetForceSkip(UIUtils.CheckLevelAndVipUnlocked(null, DataMgr.LevelUnlockType.SkipCampaign, DataMgr.VipUnlockType.SkipCampaign));
                break;

            case BattleManager.BattleType.BloodWar:
                PlayerBloodWarState playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
                SetForceSkip(playerBloodWarState.BattleLevelCurrent <= playerBloodWarState.LevelSkip ||
                             UIUtils.CheckLevelAndVipUnlocked(null, DataMgr.LevelUnlockType.SkipBloodWar, DataMgr.VipUnlockType.SkipBloodWar));
                break;
            case BattleManager.BattleType.WorldBoss:
                SetForceSkip(true);
                break;
            case BattleManager.BattleType.Replay:
                SetForceSkip(true);
                break;
            default:
                SetForceSkip(false);
                break;

        }
    }

    public override void Exit()
    {
        // Writes the speed stored by OnSpeedButton before the scene goes away.
        UnityEngine.PlayerPrefs.Save();
        Hide();
        // Moving to Uninit makes the next Enter's switch to Loading a real change. If the screen
        // is still loading, this also destroys the loading objects.
        ChangeState(UIState.State_Uninit);
        // Time.timeScale is global. Without this reset, the chosen battle speed would carry into
        // every later scene. It comes after ChangeState, whose leave-Loading step sets the speed.
        UnityEngine.Time.timeScale = 1;
    }

    public void ChangeState(UIState uiState)
    {
        // A request for the current state is ignored, so the leave-Loading steps run once per
        // visit.
        if (m_uiState == uiState)
        {
            return;
        }

        // The saved speed takes effect when Loading ends. It is read per user from PlayerPrefs
        // with a default of 1. The first battle always runs at 1 and has its buttons hidden.
        if (m_uiState == UIState.State_Loading)
        {
            UnityEngine.Object.Destroy(m_loadingBg);
            UnityEngine.Object.Destroy(m_loadingHint);
            m_currentSpeed = PlayerPrefs.GetInt(Game.Instance.ucUser.UID + "_battle_speed", 1);

            if (BattleManager.Instance.CurrentBattleType == BattleManager.BattleType.FirstBattle)
            {
                m_currentSpeed = 1;
                SetForFirstBattle();
            }

            RefreshSpeedButton();
        }

        m_uiState = uiState;

        if (m_uiState == UIState.State_VS)
        {
            m_panVs.SetActive(true);
            m_panAction.SetActive(false);
        }
        else if (m_uiState == UIState.State_Action)
        {
            m_panAction.SetActive(true);
            m_panVs.SetActive(false);
        }
        else if (m_uiState == UIState.State_Loading)
        {
            if (BattleManager.Instance.CurrentBattleType == BattleManager.BattleType.FirstBattle)
            {
                m_txtHint.text = string.Empty;
            }
            else
            {
                // Unity's integer Random.Range excludes its upper bound, so one key from hint_1 to
                // hint_19 is chosen.
                m_txtHint.text = TextData.Instance["hint_" + UnityEngine.Random.Range(1, 20)];
            }
        }
    }

    public void SetRound(int round)
    {
        m_txtRound.text = string.Empty + round;
        m_roundNumber = round;

        // This only un-greys and never greys again, so once the limit is passed the button stays
        // active. For example, with m_skipRound 3, SetRound(4) is the first call that changes it.
        if (m_roundNumber > m_skipRound)
        {
            SetSkipButtonGrey(false);
        }
    }

    public void OnSpeedButton()
    {
        // Doubling walks 1, 2, 4. From 2 a press gives 4, which is kept only if the SpeedXFour
        // unlock passes and otherwise falls back to 1. From 4 a press gives 8, which wraps to 1. A
        // stored 3 would give 6 and also wrap to 1.
        m_currentSpeed *= 2;

        if (m_currentSpeed == 4)
        {
            if (!UIUtils.CheckLevelAndVipUnlocked(this, DataMgr.LevelUnlockType.SpeedXFour, DataMgr.VipUnlockType.SpeedXFour))
            {
                m_currentSpeed = 1;
            }
        }
        else if (m_currentSpeed > 4)
        {
            m_currentSpeed = 1;
        }

        RefreshSpeedButton();

        // The key is the user UID plus a suffix, the same key ChangeState reads, so each account
        // keeps its own speed.
        UnityEngine.PlayerPrefs.SetInt(Game.Instance.ucUser.UID + "_battle_speed", m_currentSpeed);
    }

    public void RefreshSpeedButton()
    {
        m_txtSpeed.text = "X " + m_currentSpeed;
        // Time.timeScale is global, so this scales every time-based update, not only this screen.
        UnityEngine.Time.timeScale = m_currentSpeed;
    }

    public void OnSwitchShowHp()
    {
        // The toggle runs first so that the label reads the new state.
        BattleManager.Instance.OnSwitchShowHp();
        SetSwitchHpText();
    }

    private void SetSwitchHpText()
    {
        // The label names the action the button will take, so the hide text shows while the bars
        // are visible.
        if (BattleManager.Instance.IsShowFighterHpBar)
        {
            m_txtSwitchHp.text = TextData.Instance["hide_detail"];
        }
        else
        {
            m_txtSwitchHp.text = TextData.Instance["show_detail"];
        }
    }

    public void SetNickname(int side, string nickName)
    {
        // Side 0 selects player A and any other value selects B. The momentum and slider setters
        // below use the same rule.
        var components = side == 0 ? m_txtNickNameA : m_txtNickNameB;
        components.text = nickName;
    }

    public void SetMomentum(int side, int momentum)
    {
        var components = side == 0 ? m_txtMomentumA : m_txtMomentumB;
        components.text = TextData.Instance["momentum_colon"] + momentum;
    }

    public void SetSliderValue(int side, float value)
    {
        var components = side == 0 ? m_sliderHpA : m_sliderHpB;
        // The value is used as given. Unity's Slider clamps it to the slider's minimum and
        // maximum.
        components.value = value;
    }

    public void ShowMissileA(string missileTypeId)
    {
        m_txtMissileNameA.text = GameUtils.GetNameByTypeId(missileTypeId);

        // GetComponent runs on every call, so the action panel must carry an Animator that has a
        // trigger with this name.
        m_panAction.GetComponent<Animator>().SetTrigger("missile_name_a");
        m_imgMissileA.sprite = UIUtils.GetMissileSprite(missileTypeId);
    }

    public void ShowMissileB(string missileTypeId)
    {
        m_txtMissileNameB.text = GameUtils.GetNameByTypeId(missileTypeId);

        m_panAction.GetComponent<Animator>().SetTrigger("missile_name_b");
        m_imgMissileB.sprite = UIUtils.GetMissileSprite(missileTypeId);
    }

    public void SetForFirstBattle()
    {
        // With these hidden, the first battle can't be skipped, sped up or switched to HP detail
        // from this screen.
        m_btnHp.gameObject.SetActive(false);
        m_btnSkip.gameObject.SetActive(false);
        m_btnSpeed.gameObject.SetActive(false);
    }

    public void SetSkipButtonGrey(bool isGrey)
    {
        if (isGrey)
        {
            // Grey means partly transparent white, alpha 122/255 or about 0.48, on both the icon
            // and its label. The button can still be clicked.
            m_imgSkip.color = new Color(1, 1, 1, 122f / 255f);
            m_txtSkip.color = new Color(1, 1, 1, 122f / 255f);
        }
        else
        {
            m_imgSkip.color = new Color(1, 1, 1, 1);
            m_txtSkip.color = new Color(1, 1, 1, 1);
        }
    }

    public void SetForceSkip(bool isSkip)
    {
        // Because of the OR, a false argument never clears an earlier true. The button's look then
        // follows the flag.
        m_forceSkip |= isSkip;
        SetSkipButtonGrey(!m_forceSkip);
    }

    public void ShowBossWarning(UnityAction callback)
    {
        // A new panel is built under this scene's root on every call. The callback runs only when
        // that panel's animation-end event fires.
        BossWarningPan bossWarningPan = new BossWarningPan();

        bossWarningPan.Create(this, RootObject);
        bossWarningPan.RefreshData(callback);

        AudioManager.Instance.PlaySoundEffect("warning");
    }
}
