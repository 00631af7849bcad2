/*
 * Shows one missile's details in a popup and decides which action buttons appear for the place it
 * was opened from. Create builds the prefab under the popup canvas, caches the four buttons, and
 * places a MissileInformationPan at a holder object. Enter then reads the "missile" entry and
 * other keys from the data dictionary to wire the buttons, show or hide them, and fill the pan.
 * Enter relies on the objects that Create cached, so Create must run first. The upgrade and
 * replace actions both pop this popup before they change to another scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

// 导弹信息.
public class MissileInformationScene : Scene
{
    Button m_btnReplace;
    Button m_btnUpgrade;
    Button m_btnHowToGet;
    Button m_btnHowToGetGrey;
    MissileInformationPan m_missileInformationPan;

    // 构造函数
    public MissileInformationScene()
    {
        // All three missile scenes here set the same cache group, "missile".
        CacheGroupName = "missile";
    }

    // 构建
    public override GameObject Create()
    {
        // 创建并缓存Prefab
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Missile/missile_information");

        this.AddButtonAction("btn_back", () => {
            // 回退场景
            SceneManager.Instance.PopScene();
        });

        m_btnReplace = this.FindChildObject("btn_replace").GetComponent<Button>();
        m_btnUpgrade = this.FindChildObject("btn_upgrade").GetComponent<Button>();
        m_btnHowToGet = this.FindChildObject("btn_how_to_get").GetComponent<Button>();
        m_btnHowToGetGrey = this.FindChildObject("btn_how_to_get2").GetComponent<Button>();

        // 填充信息
        m_missileInformationPan = new MissileInformationPan();
        // The pan is built with this scene as its owner. It then takes the world position,
        // rotation and local scale of the holder object, so its placement comes from the prefab
        // layout.
        GameObject missilePan = m_missileInformationPan.Create(this);
        GameObject objPan = this.FindChildObject("holder_missile_information");
        missilePan.transform.position = objPan.transform.position;
        missilePan.transform.rotation = objPan.transform.rotation;
        missilePan.transform.localScale = objPan.transform.localScale;

        return RootObject;
    }

    // 进入场景
    public override void Enter(string option, Dictionary<string, object> data)
    {
        // data must hold a Missile under "missile". A missing key throws KeyNotFoundException and
        // a value of another type throws InvalidCastException.
        base.Enter(option, data);

        // 导弹
        Missile missile = (Missile)data["missile"];

        //  升级
        m_btnUpgrade.gameObject.SetActive(GameData.Instance.IsUseMyPlayerData() && (int)missile.StaticData["exp_missile"] == 0);
        // Upgrade is visible only when the player's own data is in use and the missile's
        // exp_missile static value is 0. The handler pops this popup and then passes the same data
        // dictionary to MissileUpgradeScene. Setting isReinit changes the caller's dictionary
        // object as well.
        AddButtonAction (m_btnUpgrade, () => {
            SceneManager.Instance.PopScene();

            // 切换场景
            data["isReinit"] = true;
            SceneManager.Instance.ChangeToScene ("MissileUpgradeScene", null, data);
        });

        // 填充信息
        m_missileInformationPan.RefreshData(missile, 0);

        // 在阵容界面(升级导弹情况下进入, 不能替换)
        if (data.ContainsKey("lineupSlot") && data.ContainsKey("slotIndex") && (int)data["slotIndex"] != 0) {
            // 替换
            AddButtonAction (m_btnReplace, () => {
                // The popup is popped before the scene change, so the lineup selection scene
                // replaces what lies beneath it.
                SceneManager.Instance.PopScene();

                // 切换场景
                Dictionary<string, object> newData = new Dictionary<string, object>();
                // Only the slot keys go into a new dictionary, so the missile itself is not
                // forwarded.
                newData["lineupSlot"] = data["lineupSlot"];
                newData["slotIndex"] = data["slotIndex"];

                SceneManager.Instance.ChangeToScene ("LineupMissileSelectScene", null, newData);
            });

            m_btnReplace.gameObject.SetActive(GameData.Instance.IsUseMyPlayerData());

            // Replace is shown here, so the two buttons are spaced evenly around 0 using half
            // their gap. For example, with replace at -100 and upgrade at 0 the offset is 50,
            // which moves them to -50 and 50. The check against 0 stops the shift from repeating
            // when the cached popup is entered again.
            float replacePosx = m_btnReplace.transform.localPosition.x;
            float upgradePosx = m_btnUpgrade.transform.localPosition.x;
            float offsetx = (upgradePosx - replacePosx)/2;

            if (upgradePosx == 0) {
                m_btnReplace.transform.localPosition = new Vector3(replacePosx + offsetx, m_btnReplace.transform.localPosition.y, m_btnReplace.transform.localPosition.z);
                m_btnUpgrade.transform.localPosition = new Vector3(upgradePosx + offsetx, m_btnUpgrade.transform.localPosition.y, m_btnUpgrade.transform.localPosition.z);
            }
        } else {
            m_btnReplace.gameObject.SetActive(false);

            // Replace is hidden here, so upgrade moves to 0 and replace keeps the full gap to its
            // left. For example, with replace at -50 and upgrade at 50 the offset is 100, which
            // moves them to -100 and 0. This reverses the layout from the other branch, and the
            // check against 0 again prevents a second shift.
            float replacePosx = m_btnReplace.transform.localPosition.x;
            float upgradePosx = m_btnUpgrade.transform.localPosition.x;
            float offsetx = upgradePosx - replacePosx;

            if (upgradePosx != 0) {
                m_btnReplace.transform.localPosition = new Vector3(-offsetx, m_btnReplace.transform.localPosition.y, m_btnReplace.transform.localPosition.z);
                m_btnUpgrade.transform.localPosition = new Vector3(0, m_btnUpgrade.transform.localPosition.y, m_btnUpgrade.transform.localPosition.z);
            }
        }

        // 如何获得
        AddButtonAction (m_btnHowToGet, () => {
            // The drop list is looked up by the missile's static id only when the button is
            // clicked.
            Dictionary<string, object> scenedata1 = new Dictionary<string, object>();
            scenedata1["dropList"] = UIUtils.GetDropList((string)missile.StaticData["id"]);
            SceneManager.Instance.PushScene("GalleryHowToGetScene", null, scenedata1, true);
        });

        AddButtonAction (m_btnHowToGetGrey, () => {
            // The grey variant opens no scene. It only shows a prompt.
            UIUtils.ShowPrompt(this, "can_not_drop_this_in_level");
        });

        // These checks run last, so they override the visibility set above. "no_button" hides all
        // four buttons. "showHowToGet" hides replace and upgrade. With neither key, only the two
        // how-to-get buttons are hidden.
        if (data.ContainsKey("no_button"))
        {
            m_btnReplace.gameObject.SetActive(false);
            m_btnUpgrade.gameObject.SetActive(false);
            m_btnHowToGet.gameObject.SetActive(false);
            m_btnHowToGetGrey.gameObject.SetActive(false);
        }
        else if (data.ContainsKey("showHowToGet"))
        {
            m_btnReplace.gameObject.SetActive(false);
            m_btnUpgrade.gameObject.SetActive(false);

            List<string> list = UIUtils.GetDropList((string)missile.StaticData["id"]);
            // A null list selects the grey button. An empty but non-null list still shows the
            // active one.
            if (list != null)
            {
                m_btnHowToGet.gameObject.SetActive(true);
                m_btnHowToGetGrey.gameObject.SetActive(false);
            }
            else
            {
                m_btnHowToGet.gameObject.SetActive(false);
                m_btnHowToGetGrey.gameObject.SetActive(true);
            }
        }
        else
        {
            m_btnHowToGet.gameObject.SetActive(false);
            m_btnHowToGetGrey.gameObject.SetActive(false);
        }
    }

    // 离开场景
    public override void Exit()
    {
        // Leaving only fires the "out" animation trigger. Nothing is hidden or released here.
        m_anim.SetTrigger("out");
    }

    // 失去Top
    public override void OnLostTop(bool isHide)
    {
        // The popup stays visible under a new top scene unless isHide is true.
        if (isHide)
        {
            RootObject.SetActive(false);
        }
    }

    // 成为Top
    public override void OnBecomeTop(bool needRefresh)
    {
        // The popup is reactivated whatever needRefresh is. Its contents are not refreshed.
        RootObject.SetActive(true);
    }
}
