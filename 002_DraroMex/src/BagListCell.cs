/*
 * Builds and drives one row of the bag list. Create instantiates the row prefab and wires its
 * buttons, Refresh binds an Item and picks which button panel to show, and the use handlers route
 * by the item's key string. Chest, gift package, badge and energy keys go to the server through
 * HttpClient with a success and a fail callback, while other keys only switch scenes. Each success
 * callback updates player data with UpdateAll and then rebuilds the owning BagScene list, so
 * Create and Refresh must both run before any button is pressed.
 */
using UnityEngine;
using Britero;
using LitJson;
using System.Collections.Generic;

using UnityEngine.UI;

using DraroMex;


public class BagListCell
{
    /// <summary>
    /// Owning scene, kept so results can refresh its list and show prompts on it.
    /// </summary>
    private Scene m_scene;

    private Text m_txtItemName;
    private Text m_txtDescription;
    private Text m_txtAmount;
    private GameObject m_panItemIcon;

    private GameObject m_pan1Btn;
    private Button m_btnUse;

    private GameObject m_pan2Btns;
    private Button m_btnUseTen;
    private Button m_btnUseOne;

    /// <summary>
    /// Item bound by the last Refresh; every use handler reads it, so it is null until Refresh has
    /// run.
    /// </summary>
    private Item m_item;

    public BagListCell()
    {
    }

    public GameObject Create(Scene scene, GameObject parent)
    {
        m_scene = scene;

        GameObject node = scene.InstantiatePrefab(parent, "UI/Other/bag_item_infor_cell");
        
        m_txtItemName = Scene.FindChildObject(node, "txt_item_name").GetComponent<Text>();
        m_txtDescription = Scene.FindChildObject(node, "txt_description").GetComponent<Text>();
        m_txtAmount = Scene.FindChildObject(node, "txt_amount").GetComponent<Text>();
        m_panItemIcon = Scene.FindChildObject(node, "pan_item_icon");
        
        m_pan1Btn = Scene.FindChildObject(node, "pan_1_btn");
        m_btnUse = Scene.FindChildObject(node, "btn_use").GetComponent<Button>();

        m_pan2Btns = Scene.FindChildObject(node, "pan_2_btns");
        m_btnUseTen = Scene.FindChildObject(node, "btn_use_ten").GetComponent<Button>();
        m_btnUseOne = Scene.FindChildObject(node, "btn_use_one").GetComponent<Button>();

        Scene.AddButtonAction(m_btnUse, OnUse);
        // The single-use button and the use-one button share OnUse, so using one chest from the
        // two-button panel takes the same path as the lone button.
        Scene.AddButtonAction(m_btnUseOne, OnUse);
        Scene.AddButtonAction(m_btnUseTen, OnUseTen);

        return node;
    }

    /// <summary>
    /// Reads the row size straight from the prefab, without instantiating it, so the list can lay
    /// out rows before any exist; the path must match the one used in Create.
    /// </summary>
    public static Rect GetCellRect()
    {
        GameObject cellPrefab = PrefabManager.Instance.GetPrefab("UI/Other/bag_item_infor_cell") as GameObject;
        return cellPrefab.GetComponent<RectTransform>().rect;
    }

    public void Refresh(Item item)
    {
        m_item = item;

        // The old icon is removed first, since a new ActivityItem is built on every call and would
        // otherwise sit beside the previous one.
        Scene.RemoveAllChildren(m_panItemIcon);
        
        ActivityItem actItem = new ActivityItem();
        actItem.Create(m_scene, m_panItemIcon);
        actItem.Refresh(item.ItemKey, item.Count, true);
        
        m_txtItemName.text = GameUtils.GetNameByTypeId(item.ItemKey);
        m_txtDescription.text = GameUtils.GetDescriptionByTypeId(item.ItemKey);
        m_txtAmount.text = string.Format(TextData.Instance["owned_amount"], item.Count);

        // Only key or box items with 10 or more in stock get the two-button panel. For example, a
        // box with 12 shows use-ten and use-one, a box with 9 shows the single button, and any
        // other item shows the single button at any count.
        bool btn1 = !Item.IsKeyOrBox(m_item.ItemKey) || m_item.Count < 10;
        m_pan1Btn.SetActive(btn1);
        m_pan2Btns.SetActive(!btn1);
    }

    /// <summary>
    /// Checks locally that enough chests or keys are held before calling the server; if the check
    /// fails, its message is shown and nothing is sent. type is passed through unchanged: OnUse
    /// sends 1 and OnUseTen sends 0.
    /// </summary>
    private void OnUseChest(Item chestOrKeyItem, int type)
    {
       string failMsg = string.Empty;
        if (!GameData.Instance.MyPlayerData.mPlayerItems.IsChestOrKeyEnough(chestOrKeyItem, type, out failMsg)) {
            UIUtils.ShowMessageBox(failMsg);
            return;
        }

        HttpManager.SuccessHandler successHandler = (JsonData data) => {

            TalkingGameManager.OnReward(data, "useChest");
            GameData.Instance.CurrentPlayerData.UpdateAll(data);

            // 刷新列表
            (m_scene as BagScene).RefreshList(true);

            Dictionary<string, object> uidata = new Dictionary<string, object>();
            // The reward list comes from the server reply here, unlike the gift package path,
            // which reads it from the item's static data.
            uidata["content"] = (string)data["content"];
            uidata["title"] = TextData.Instance["congratulate_get"]; // 恭喜获得以下道具
            SceneManager.Instance.PushScene("ItemPackScene", null, uidata, true, true);
        };

        HttpManager.FailHandler failHanlder = (int errorCode) => {
            UIUtils.ShowMessageBox(TextData.Instance["use_fail"]);
        };
        
        HttpClient.UseChest(chestOrKeyItem.Id, type, successHandler, failHanlder);
    }

    private void OnUseGiftPackage(Item giftPackItem)
    {
        HttpManager.SuccessHandler successHandler = (JsonData data) => {
            
            GameData.Instance.CurrentPlayerData.UpdateAll(data);
            
            // 刷新列表
            (m_scene as BagScene).RefreshList(true);
            
            Dictionary<string, object> uidata = new Dictionary<string, object>();
            // The shown contents come from the item's own config, not from the reply.
            uidata["content"] = (string)giftPackItem.StaticData["content"];
            uidata["title"] = TextData.Instance["congratulate_get"];// 恭喜获得以下道具
            SceneManager.Instance.PushScene("ItemPackScene", null, uidata, true, true);
        };
        
        HttpManager.FailHandler failHanlder = (int errorCode) => {
            UIUtils.ShowMessageBox(TextData.Instance["use_fail"]);
        };
        
        HttpClient.useGiftPackage(giftPackItem.Id, successHandler, failHanlder);
    }

    private void OnUsePvpBadge()
    {
        HttpManager.SuccessHandler successHandler = (JsonData data) => {
            
            GameData.Instance.CurrentPlayerData.UpdateAll(data);
            
            // 刷新列表
            (m_scene as BagScene).RefreshList(true);

            // The amount shown is the param of the fixed config key 210028, the same key that
            // OnUse matches for this handler.
            int param = (int)DataMgr.Instance.ItemType["210028"]["param"];
            UIUtils.ShowPromptMessage(m_scene, TextData.Instance["pvp_badge_use_success"] + param);
        };
        
        HttpManager.FailHandler failHanlder = (int errorCode) => {

            string errMsg = TextData.Instance["use_fail"];
            // Error code 2050 gets its own message; every other code falls back to the generic
            // failure text.
            if (errorCode == 2050) {
                errMsg = TextData.Instance["pvp_badge_has_enough"];
            }

            UIUtils.ShowMessageBox(errMsg);
        };
        
        HttpClient.UsePvpBadge(successHandler, failHanlder);
    }

    private void OnUsePveEnergyItem(string itemTypeId)
    {
        HttpManager.SuccessHandler successHandler = (JsonData data) => {
            
            GameData.Instance.CurrentPlayerData.UpdateAll(data);

            // 刷新列表
            (m_scene as BagScene).RefreshList(true);
            
            // The amount in the prompt is the used item's config param, appended to the localized
            // text.
            int param = (int)DataMgr.Instance.ItemType[itemTypeId]["param"];
            UIUtils.ShowPromptMessage(m_scene, TextData.Instance["pve_item_use_success"] + param);
        };
        
        HttpManager.FailHandler failHanlder = (int errorCode) => {

            UIUtils.ShowMessageBox(TextData.Instance["use_fail"]);
        };
        
        HttpClient.UsePveEnergyItem(itemTypeId, successHandler, failHanlder);
    }

    private void OnUsePvpEnergyItem(string itemTypeId)
    {
        HttpManager.SuccessHandler successHandler = (JsonData data) => {
            
            GameData.Instance.CurrentPlayerData.UpdateAll(data);

            // 刷新列表
            (m_scene as BagScene).RefreshList(true);

            int param = (int)DataMgr.Instance.ItemType[itemTypeId]["param"];
            UIUtils.ShowPromptMessage(m_scene, TextData.Instance["pvp_item_use_success"] + param);
        };
        
        HttpManager.FailHandler failHanlder = (int errorCode) => {
            
            UIUtils.ShowMessageBox(TextData.Instance["use_fail"]);
        };
        
        HttpClient.UsePvpEnergyItem(itemTypeId, successHandler, failHanlder);
    }

    /// <summary>
    /// Routes on the item key. Some keys only leave for another scene and some call the server. Any
    /// unlisted key is treated as a gift package unless its config content is "-1", in which case
    /// it is only logged.
    /// </summary>
    private void OnUse()
    {
        string itemType = m_item.ItemKey;
        
        switch (itemType) {
            case "210012": {
           
                SceneManager.Instance.GoBackAndChangeToScene("FighterListScene");
                break;
            }
            case "210013":
            case "210014": {

                SceneManager.Instance.GoBackAndChangeToScene("FighterListScene");
                break;
            }
            case "210015":
            case "210016":
            {
                OnUsePveEnergyItem(itemType);
                break;
            }
            case "210017":
            case "210018": {
                OnUsePvpEnergyItem(itemType);
                break;
            }
            case "210019":
            case "210020":
            case "210021":
            case "210022":
            case "210023":
            case "210024":
            case "210025":
            case "210026": {
                OnUseChest(m_item, 1);
                break;
            }
            case "210027": {
                SceneManager.Instance.PushScene("RenameScene");
                break;
            }

            case "210028": {
                OnUsePvpBadge();
                break;
            }

            case "210029":
            case "210030":
            case "210031":
            {
                SceneManager.Instance.GoBackAndChangeToScene("EquipmentListScene");
                break;
            }
            
            default: {

                if ((string)m_item.StaticData["content"] != "-1") {
                    OnUseGiftPackage(m_item);
                } else {
                    GameUtils.Log("can not use item type:" + itemType);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Only the chest-like keys accept use-ten; any other key is logged and ignored.
    /// </summary>
    private void OnUseTen()
    {
        string itemType = m_item.ItemKey;
        
        switch (itemType) {

            case "210019":
            case "210020":
            case "210021":
            case "210022":
            case "210023":
            case "210024":
            case "210025":
            case "210026": {
                OnUseChest(m_item, 0);
                break;
            }
            default: {
                GameUtils.Log("can not use 10 item type:" + itemType);
                break;
            }
        }
    }
}
