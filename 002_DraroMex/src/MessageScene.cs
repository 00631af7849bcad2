/*
 * Shows the player's mail in one scrolling list with two tabs, system messages and award messages,
 * both drawn from the player's PlayerMails data. ChangeList picks the tab's mail list,
 * RefreshMailList lays out one slot per mail in a DynamicList, and CreateListCell builds each row.
 * Building a row marks a mail whose type is not 1 as read locally and collects its id. Exit sends
 * the collected ids to the server in one call. The red dots on both tabs are reset on every
 * ChangeList call.
 */
using UnityEngine;
using System.Collections.Generic;
using Britero;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using System;
using DraroMex;
using LitJson;

public class MessageScene : Scene {

    /// <summary>
    /// UnInit is never a real tab; assigning it forces the next ChangeList to rebuild, since
    /// ChangeList skips rebuilding when the type is unchanged.
    /// </summary>
    private enum ListType {
        UnInit,
        SystemMessage,
        AwardMessage
    }

    private DynamicList m_contentList = new DynamicList();

    /// <summary>
    /// Ids of mails marked read while this scene is shown; they are sent together on Exit.
    /// </summary>
    private List<string> m_readSysMailIds = new List<string>();

    private Toggle m_toggleSystemMessage;
    private Text m_strSystemMessage;
    private Toggle m_toggleGetAward;
    private Text m_strGetAward;

    private ScrollRect m_scrollRect;
    private GameObject m_panIconTop;
    private Image m_imgArrow1;
    private Image m_imgArrow2;
    private Image m_imgArrow3;
    private GameObject m_panIconDown;
    private Button m_btnBack;

    private GameObject m_redPointSystem;
    private GameObject m_redPointAward;

    public MessageScene()
    {
        CacheGroupName = "global";
    }
    
    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Other/system_information");
        
        m_toggleSystemMessage = FindChildObject("toggle_system_message").GetComponent<Toggle>();
        m_strSystemMessage = FindChildObject("str_system_message").GetComponent<Text>();
        m_toggleGetAward = FindChildObject("toggle_get_award").GetComponent<Toggle>();
        m_strGetAward = FindChildObject("str_get_award").GetComponent<Text>();
        
        m_scrollRect = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_panIconTop = FindChildObject("pan_icon_top");
        m_imgArrow1 = FindChildObject("img_arrow1").GetComponent<Image>();
        m_imgArrow2 = FindChildObject("img_arrow2").GetComponent<Image>();
        m_imgArrow3 = FindChildObject("img_arrow3").GetComponent<Image>();
        m_panIconDown = FindChildObject("pan_icon_down");
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();

        m_redPointSystem = Scene.FindChildObject(m_toggleSystemMessage.gameObject, "img_prompt_icon");
        m_redPointAward = Scene.FindChildObject(m_toggleGetAward.gameObject, "img_prompt_icon");

        AddToggleAction(m_toggleSystemMessage, OnToggleSystemMessage);
        AddToggleAction(m_toggleGetAward, OnToggleAwardMessage);
        
        RectTransform srt = (RectTransform)m_scrollRect.transform;
        m_contentList.SetScrollRect(m_scrollRect);
        // Shows the up and down arrow panels only when the content is taller than the viewport.
        // data.y is read as a 0-to-1 position, so the top panel hides within 0.001 of 1 and the
        // bottom one hides within 0.001 of 0.
        m_contentList.ValueChangedFunc = (data) => {
            if (m_scrollRect.content.rect.height <= srt.rect.height) {
                m_panIconTop.SetActive(false);
                m_panIconDown.SetActive(false);
            } else {
                m_panIconTop.SetActive(data.y < 0.999f);
                m_panIconDown.SetActive(data.y > 0.001f);
            }
        };

        AddButtonAction(m_btnBack, () => {
            SceneManager.Instance.GoBack();
        });
        
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("TopBlackBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");
        
        // Reset so that the tab selection below always rebuilds the list, even if the same tab was
        // current on the last visit.
        m_currentListType = ListType.UnInit;

        // Ids from an earlier visit were already sent in that visit's Exit, so they are dropped
        // here, before the toggles below can build cells that queue new ones.
        m_readSysMailIds.Clear();
        m_toggleSystemMessage.isOn = true;
        m_strSystemMessage.color = Color.black;
        m_toggleGetAward.isOn = false;
        m_strGetAward.color = Color.white;

        // Called directly because setting isOn to a value it already has raises no change event,
        // so the toggle handler alone may not build the list.
        ChangeList(ListType.SystemMessage);
    }

    public override void Exit()
    {
        if (m_readSysMailIds.Count > 0) {
            // Joins the ids with commas, so ids 7 and 9 become "7,9" and one request covers them
            // all.
            string mailIds = string.Empty;
            for (int i = 0; i < m_readSysMailIds.Count; ++i) {
                string id = m_readSysMailIds[i];
                if (i > 0) {
                    mailIds += ",";
                }
                mailIds += id;
            }

            // 设置系统邮件为已读
            HttpManager.SuccessHandler successHandler = (JsonData data) => {

                GameData.Instance.CurrentPlayerData.UpdateAll(data);
            };
            HttpClient.SetMailReadStatus(mailIds, successHandler, null);
        }

        m_anim.SetTrigger("out");
    }

    public override void DidIn()
    {
        
    }

    public override void DidOut()
    {
        Hide();
        UnloadList();
    }

    public override void OnBecomeTop(bool needRefresh)
    {
        // Rebuilds only when the caller asks; otherwise the list and the red dots stay as they
        // were.
        if (needRefresh) {
            RefreshCurrentList();
        }
    }

    private void OnToggleSystemMessage(bool isOn)
    {
        if (isOn) {
            m_strSystemMessage.color = Color.black;
            ChangeList(ListType.SystemMessage);
        } else {
            m_strSystemMessage.color = Color.white;
        }
    }

    private void OnToggleAwardMessage(bool isOn)
    {
        if (isOn) {
            m_strGetAward.color = Color.black;
            ChangeList(ListType.AwardMessage);
        } else {
            m_strGetAward.color = Color.white;
        }
    }

    private void UnloadList()
    {
        m_contentList.UnloadList();
    }

    private ListType m_currentListType;

    private void ChangeList(ListType type, bool keepScrollPos = false)
    {
        if (m_currentListType != type) {
            // Leaving the system tab calls RefreshCanReadSysMail before the red dots below are
            // set, because building that tab's cells may have marked mails read.
            if (m_currentListType == ListType.SystemMessage) {
                GameData.Instance.CurrentPlayerData.mPlayerMails.RefreshCanReadSysMail();
            }
            
            m_currentListType = type;
            
            switch (m_currentListType) {
                case ListType.SystemMessage: {
                    RefreshMailList(GameData.Instance.MyPlayerData.mPlayerMails.SystemMails, keepScrollPos);
                    break;
                }
                case ListType.AwardMessage: {
                    RefreshMailList(GameData.Instance.MyPlayerData.mPlayerMails.AwardMails, keepScrollPos);
                    break;
                }
            }
        }

        // The red dots are set on every call, even when the tab did not change.
        PlayerMails mails = GameData.Instance.MyPlayerData.mPlayerMails;
        
        if (mails.CanReceiveAward) {
            m_redPointAward.SetActive(true);
        } else {
            m_redPointAward.SetActive(false);
        }
        
        if (mails.CanReadSysMail) {
            m_redPointSystem.SetActive(true);
        } else {
            m_redPointSystem.SetActive(false);
        }
    }

    public void RefreshCurrentList(bool keepScrollPos = false)
    {
        // Clearing the type first makes ChangeList rebuild the same tab. It also skips the
        // system-mail recheck in ChangeList, since the old type is then no longer SystemMessage.
        ListType type = m_currentListType;
        m_currentListType = ListType.UnInit;
        ChangeList(type, keepScrollPos);
    }

    private GameObject CreateListCell(GameObject parent, DynamicListCell cell)
    {
        Mail mail = cell.cellData as Mail;
        float x = cell.x;
        float y = cell.y;

        MessageListCell listCell = new MessageListCell();
        GameObject cellObj = listCell.Create(this, parent);
        listCell.Refresh(mail);

        RectTransform rt = cellObj.GetComponent<RectTransform>();
        rt.localPosition = new Vector3(x, y, 0);

        // Mails of type 1 are never queued here. Setting State to 1 means that a row rebuilt later
        // for the same mail does not queue its id twice.
        if (mail.Type != 1 && mail.State != 1) {

            // 将未读的邮件设为已读
            m_readSysMailIds.Add(mail.Id);
            mail.State = 1;
        }

        return cellObj;
    }
    
    public void RefreshMailList(List<Mail> mailList, bool keepScrollPos = false)
    {
        // -1 is handed to EndFillList when the scroll position is not kept.
        float scrollH = -1;
        if (keepScrollPos) {
            scrollH = m_scrollRect.verticalNormalizedPosition;
        }

        m_contentList.UnloadList();
        m_contentList.CreateCellUIFunc = CreateListCell;
        
        Rect contentRect = m_scrollRect.content.rect;
        float contentWidth = contentRect.width;
        float contentHeight = 0;

        Rect cellRect = MessageListCell.GetCellRect();
        float cellWidth = cellRect.width;
        float cellHeight = cellRect.height;

        int totalCount = mailList.Count;
        // Each row takes its height plus a 15-unit gap, and rows are placed from the top down. For
        // example, 3 mails with 100-high rows give a content height of 345; the first row's y is
        // 245 + 50 - 345 = -50, the next is -165 and the last is -280. The x expression always
        // reduces to 0, which centres the rows horizontally.
        contentHeight = totalCount * (cellHeight + 15f);

        float x = (contentWidth - cellWidth) / 2;
        float topY = contentHeight - cellHeight;
        
        for (int i = 0; i < totalCount; ++i) {
        
            m_contentList.AddCell(mailList[i], x + cellWidth / 2 - contentWidth / 2, topY + cellHeight / 2 - contentHeight, cellWidth, cellHeight, 0f, 0.5f);
            
            topY -= cellHeight;
            topY -= 15f;
        }
        
        // The width keeps the content's current sizeDelta width; only the height comes from the
        // row count.
        m_contentList.EndFillList(new Vector2(m_scrollRect.content.sizeDelta.x, contentHeight), scrollH);
    }
}
