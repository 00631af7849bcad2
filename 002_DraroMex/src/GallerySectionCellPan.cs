/*
 * Draws one gallery row for a campaign level. Create instantiates the row prefab and caches its
 * child components. RefreshData takes a "chapterKey,levelKey" string and fills in the names,
 * fighter icon and daily attack count from both the static level table and the player's saved
 * level data. It locks rows whose level key sorts after the player's last level. It also wires the
 * go button to send the player back to HomeScene with the chapter and level indices.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Britero;

public class GallerySectionCellPan
{
    public GameObject ObjectInstance { get; private set; }

    private CanvasGroup m_canvasGroup;
    private Image m_imgLevelIcon;
    private Text m_txtChapter;
    private Text m_txtLevelName;
    private Text m_txtAttackTime;
    private Text m_txtAllTime;
    private Image m_imgLock;
    private Button m_btnGo;

    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Gallery/gallery_section_cell", true);
        // The CanvasGroup sits on the "pan_section" child; its alpha dims the whole row when it is
        // locked.
        m_canvasGroup = Scene.FindChildObject(ObjectInstance, "pan_section").GetComponent<CanvasGroup>();
        m_imgLevelIcon = Scene.FindChildObject(ObjectInstance, "img_level_icon").GetComponent<Image>();
        m_txtChapter = Scene.FindChildObject(ObjectInstance, "txt_chapter").GetComponent<Text>();
        m_txtLevelName = Scene.FindChildObject(ObjectInstance, "txt_level_name").GetComponent<Text>();
        m_txtAttackTime = Scene.FindChildObject(ObjectInstance, "txt_attack_time").GetComponent<Text>();
        m_txtAllTime = Scene.FindChildObject(ObjectInstance, "txt_all_time").GetComponent<Text>();
        m_imgLock = Scene.FindChildObject(ObjectInstance, "img_lock").GetComponent<Image>();
        m_btnGo = Scene.FindChildObject(ObjectInstance, "btn_go").GetComponent<Button>();

        return ObjectInstance;
    }

    public void RefreshData(string data, UnityAction action = null)
    {
        // Expects at least two comma-separated parts; a string without a comma throws
        // IndexOutOfRangeException on strs[1].
        string[] strs = data.Split(',');
        string chapterKey = strs[0];
        string levelKey = strs[1];
        // The last two characters of the level key are read as a 1-based number: a key ending "03"
        // gives index 2. A key shorter than two characters, or ending in non-digits, throws.
        int levelIndex = int.Parse(levelKey.Substring(levelKey.Length - 2, 2)) - 1;
        m_txtChapter.text = TextData.Instance[string.Format("name_{0}", chapterKey)];
        m_txtLevelName.text = TextData.Instance[string.Format("name_{0}", levelKey)];
        // levelIndex is used directly as the position in the chapter's level array, so keys must
        // be numbered in array order.
        LitJson.JsonData levelData = DataMgr.Instance.LevelData[chapterKey][levelIndex];
        string fighterKey = (string)levelData["id_fighter"];
        m_imgLevelIcon.sprite = UIUtils.GetFighterIconSprite(fighterKey);

        LevelData levelDataInGame = GameData.Instance.CurrentPlayerData.mPlayerLevelDatas.GetLevelDataByTypeKey(levelKey);
        // No saved data for the level means it has not been attacked yet, so the count shows "0".
        m_txtAttackTime.text = levelDataInGame == null ? "0" : levelDataInGame.DailyAttackCount.ToString();
        // The row reads as "count/limit", for example "2/5".
        m_txtAllTime.text = "/" + (int)levelData["fight_daily_limit_num"];

        PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
        // Locking uses string order: with the same prefix, a key ending "05" sorts after one
        // ending "04" and is locked. An equal key counts as unlocked.
        if (levelKey.CompareTo(playerInfo.lastLevelDataKey) > 0)
        {
            m_imgLock.gameObject.SetActive(true);
            // Locked rows are drawn at half alpha, and the go button is hidden so they cannot be
            // entered.
            m_canvasGroup.alpha = 0.5f;
            m_btnGo.gameObject.SetActive(false);
        }
        else
        {
            m_imgLock.gameObject.SetActive(false);
            m_canvasGroup.alpha = 1.0f;
            m_btnGo.gameObject.SetActive(true);
        }

        Scene.AddButtonAction(m_btnGo, delegate()
        {
            List<string> prevScenes = new List<string>();
            prevScenes.Add("CampaignChooseChapterScene");
            prevScenes.Add("CampaignBaseScene");
            Dictionary<string, object> sceneData = new Dictionary<string, object>();
            // The chapter index is built the same way as levelIndex, from the last two characters
            // of chapterKey.
            int chapterIndex = (int.Parse(chapterKey.Substring(chapterKey.Length - 2, 2)) - 1);
            sceneData["chapterIndex"] = chapterIndex;
            sceneData["levelIndex"] = levelIndex;
            // HomeScene is the target; the two scene names and the indices are handed on with it.
            SceneManager.Instance.BackToAndChangeToScene("HomeScene", prevScenes, null, sceneData);
        });
    }
}
