/*
 * Settings page with music and sound switches, a server and player name display, and links to the
 * notice popup, gift exchange, an external URL and logout. Each switch flips its AudioManager
 * flag, redraws the page through RefreshData and marks preferences dirty, and Exit then calls
 * PlayerPrefs.Save once if anything changed during the visit. Enter adds the shared background and
 * top bar scenes, clears the dirty flag and fills the page.
 */
using UnityEngine;
using Britero;
using DraroMex;
using UnityEngine.UI;
using LitJson;

public class SettingScene : Scene {
    private Text m_strSystemSet;
    private Button m_btnBack;
    private Image m_imgMusicIcon;
    private Button m_btnSwitchMusic;
    private Text m_txtSwitchMusic;
    private Image m_imgSfxIcon;
    private Button m_btnSwitchSfx;
    private Text m_txtSwitchSfx;

    private Button m_btnOpenNotice;
    
    private Image m_imgSupportStaffIcon;
    private Button m_btnGo;
    private Button m_btnExchange;
    private Text m_txtServerName;
    private Text m_txtUserName;
    private Button m_btnLogout;

    /// <summary>
    /// Set by either audio switch and cleared in Enter and after saving, so PlayerPrefs.Save runs
    /// at most once per visit and only when a switch was pressed.
    /// </summary>
    private bool m_needSavePrefs;

    public SettingScene()
    {
        CacheGroupName = "global";
    }
    
    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Other/system_set");
        
        m_strSystemSet = FindChildObject("str_system_set").GetComponent<Text>();
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
        m_imgMusicIcon = FindChildObject("img_music_icon").GetComponent<Image>();
        m_btnSwitchMusic = FindChildObject("btn_switch_music").GetComponent<Button>();
        m_txtSwitchMusic = FindChildObject("txt_switch_music").GetComponent<Text>();
        m_imgSfxIcon = FindChildObject("img_sfx_icon").GetComponent<Image>();
        m_btnSwitchSfx = FindChildObject("btn_switch_sfx").GetComponent<Button>();
        m_txtSwitchSfx = FindChildObject("txt_switch_sfx").GetComponent<Text>();
        m_btnOpenNotice = FindChildObject("btn_open_notice").GetComponent<Button>();
        
        m_imgSupportStaffIcon = FindChildObject("img_support_staff_icon").GetComponent<Image>();
        m_btnGo = FindChildObject("btn_go").GetComponent<Button>();
        m_btnExchange = FindChildObject("btn_exchange").GetComponent<Button>();
        m_txtServerName = FindChildObject("txt_server_name").GetComponent<Text>();
        m_txtUserName = FindChildObject("txt_user_name").GetComponent<Text>();
        m_btnLogout = FindChildObject("btn_logout").GetComponent<Button>();

        // The title colour is set once here, not on every visit.
        m_strSystemSet.color = Color.black;
        
        AddButtonAction(m_btnBack, () => {
            SceneManager.Instance.GoBack();
        });

        AddButtonAction(m_btnSwitchMusic, OnSwitchMusic);
        AddButtonAction(m_btnSwitchSfx, OnSwitchSfx);
        AddButtonAction(m_btnOpenNotice, OnOpenNotice);
        AddButtonAction(m_btnGo, OnGoGM);
        AddButtonAction(m_btnExchange, OnExchange);
        AddButtonAction(m_btnLogout, OnLogout);

        return RootObject;
    }
    
    public override void Enter(string option, System.Collections.Generic.Dictionary<string, object> data)
    {
        base.Enter(option, data);
        
        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        m_needSavePrefs = false;
        
        RefreshData();
    }

    public override void Exit()
    {
        if (m_needSavePrefs) {
            m_needSavePrefs = false;
            PlayerPrefs.Save();
        }

        m_anim.SetTrigger("out");
    }

    /// <summary>
    /// Reads the audio flags from AudioManager each time, so the labels and icons always match the
    /// current flags; each switch handler calls this instead of editing single labels.
    /// </summary>
    public void RefreshData()
    {
        if (AudioManager.Instance.IsEnableBgm) {
            m_txtSwitchMusic.text = TextData.Instance["has_opened"];
            m_imgMusicIcon.sprite = UIUtils.GetUISprite("icon_music_open");
        } else {
            m_txtSwitchMusic.text = TextData.Instance["not_opened"];
            m_imgMusicIcon.sprite = UIUtils.GetUISprite("icon_music_close");
        }

        if (AudioManager.Instance.IsEnableSfx) {
            m_txtSwitchSfx.text = TextData.Instance["has_opened"];
            m_imgSfxIcon.sprite = UIUtils.GetUISprite("icon_sound_open");
        } else {
            m_txtSwitchSfx.text = TextData.Instance["not_opened"];
            m_imgSfxIcon.sprite = UIUtils.GetUISprite("icon_sound_close");
        }

        JsonData serverInfo = AppCenter.Instance.CurrentServer;
        // With no current server, the name label is cleared rather than left showing an older
        // value.
        if (serverInfo != null) {
            // The format receives the sub-server id and the name as its two arguments, in that
            // order.
            m_txtServerName.text = string.Format(TextData.Instance["server_name_fmt"], serverInfo["subServerId"], serverInfo["name"]);
        } else {
            m_txtServerName.text = string.Empty;            
        }

        m_txtUserName.text = GameData.Instance.MyPlayerData.mPlayerInfo.nickName;
    }

    private void OnSwitchMusic()
    {
        // Flips the flag by reading it and writing back the opposite; redrawing is left to
        // RefreshData and saving is left to Exit.
        bool isEnable = AudioManager.Instance.IsEnableBgm;
        AudioManager.Instance.IsEnableBgm = !isEnable;
        
        RefreshData();
        m_needSavePrefs = true;
    }

    private void OnSwitchSfx()
    {
        bool isEnable = AudioManager.Instance.IsEnableSfx;
        AudioManager.Instance.IsEnableSfx = !isEnable;
        
        RefreshData();
        m_needSavePrefs = true;
    }

    private void OnLogout()
    {
        // Leaves for the server list directly, without popping this scene first.
        Game.Instance.ExitToServerList();
    }

    private void OnGoGM()
    {
        // Opens the address held by AppCenter through Application.OpenURL.
        Application.OpenURL(DraroMex.AppCenter.Instance.CSUrl);
    }

    private void OnOpenNotice()
    {
        // Pushes the notice popup with no option or data.
        SceneManager.Instance.PushScene ("NoticeScene", null, null, true, false);
    }

    private void OnExchange()
    {
        SceneManager.Instance.PushScene ("GiftExchangeScene", null, null, true, false);
    }
}
