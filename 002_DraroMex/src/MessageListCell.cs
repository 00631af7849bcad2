/*
 * Draws one mail row in the message list. Create instantiates the row prefab, caches its texts and
 * button, and routes the button to OnGetAward. Refresh keeps the mail and fills the relative send
 * time, new-mail marker, message text and claim-button state from the mail's Type, State,
 * ParamType and Content. OnGetAward requests the award from the server. On success it applies the
 * returned data, marks the mail claimed, recomputes the mailbox flag, refreshes the owning
 * MessageScene list and pushes an item-pack popup. GetCellRect reads the row size from the prefab
 * without creating a row.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using Britero.Core;
using Britero;

public class MessageListCell
{
    public MessageListCell()
    {
    }

    public GameObject Create(Scene scene, GameObject parent)
    {
        m_scene = scene;
        GameObject cellObject = scene.InstantiatePrefab(parent, "UI/Other/system_infor_cell", true);
        m_txtMessage = Scene.FindChildObject(cellObject, "txt_message").GetComponent<Text>();
        m_txtTime = Scene.FindChildObject(cellObject, "txt_time").GetComponent<Text>();
        m_btnGet = Scene.FindChildObject(cellObject, "btn_get").GetComponent<Button>();
        m_txtGetAward = Scene.FindChildObject(cellObject, "txt_get_award").GetComponent<Text>();
        m_txtNewMessage = Scene.FindChildObject(cellObject, "txt_new_message").GetComponent<Text>();

        Scene.AddButtonAction(m_btnGet, delegate()
        {
            OnGetAward();
        });

        return cellObject;
    }

	public static Rect GetCellRect()
	{
		// Reads the rect from the prefab itself, so a list can size its rows before any are built.
		GameObject prefab = PrefabManager.Instance.GetPrefab("UI/Other/system_infor_cell") as GameObject;
		return prefab.GetComponent<RectTransform>().rect;
	}

    private Scene m_scene;
    private Text m_txtMessage;
    private Text m_txtTime;
    private Button m_btnGet;
    private Text m_txtGetAward;
    private Text m_txtNewMessage;

    /// <summary>
    /// Set by Refresh and read by OnGetAward, so Refresh must run before the button is pressed.
    /// </summary>
    private Mail m_mail;

    /// <summary>
    /// Turns "typeId:num" pairs joined by commas into readable text: "A:5,B:2" becomes "&lt;name of
    /// A&gt; x 5, &lt;name of B&gt; x 2". A pair without a colon, or a non-numeric count, throws.
    /// </summary>
    private string GetAwardListStr(string content)
    {
        if (content == string.Empty)
            return string.Empty;

        string result = string.Empty;
        string[] rewards = content.Split(',');
        for (int i = 0; i < rewards.Length; ++i)
        {
            string[] typeIdAndNum = rewards[i].Split(':');
            string typeId = typeIdAndNum[0];
            int num = int.Parse(typeIdAndNum[1]);
            // A separator goes before every item except the first.
            if (i > 0)
                result += ", ";
            result += string.Format("{0} x {1}", GameUtils.GetNameByTypeId(typeId), num);
        }

        return result;
    }

    public void Refresh(Mail mail)
    {
        m_mail = mail;

        //======================将当前时间与发送时间对比，得出时间显示=============================================
        Watch watch = Watch.Instance;
        // SendTime is a long converted by Watch, and the age is measured against Watch.Now rather
        // than the system clock.
        System.DateTime sendTime = Watch.LongToDateTime(mail.SendTime);
        System.TimeSpan span = watch.Now.Subtract(sendTime);
        // The largest whole unit wins. One day and five hours shows "days_ago" with 1; 59 minutes
        // 59 seconds shows 59 minutes; under a minute, or a send time in the future, shows
        // "just_now".
        if ((int)span.TotalDays > 0)
        {
            m_txtTime.text = string.Format(TextData.Instance["days_ago"], (int)span.TotalDays);
        }
        else if ((int)span.TotalHours > 0)
        {
            m_txtTime.text = string.Format(TextData.Instance["hours_ago"], (int)span.TotalHours);
        }
        else if ((int)span.TotalMinutes > 0)
        {
            m_txtTime.text = string.Format(TextData.Instance["minutes_ago"], (int)span.TotalMinutes);
        }
        else
        {
            m_txtTime.text = TextData.Instance["just_now"];
        }

        //===========================新消息状态显示 type==1 系统发送的邮件不会有新消息 state==1 已读消息没有新消息===========================
        if (mail.Type != 1 && mail.State != 1)
        {
            m_txtNewMessage.gameObject.SetActive(true);
            m_txtNewMessage.text = TextData.Instance["new_mail"];
        }
        else
        {
            m_txtNewMessage.gameObject.SetActive(false);
        }
        // With no ParamType the raw Message is shown. Otherwise the text template keyed "message_"
        // plus ParamType is formatted with ParamList.
        if (mail.ParamType == null)
        {
            m_txtMessage.text = mail.Message;
        }
        else
        {
            //===================================消息描述================================================
            string message = string.Empty; 
            string messageFmt = TextData.Instance[string.Format("message_{0}",mail.ParamType ) ];
            message = string.Format(messageFmt, mail.ParamList);  //将message中{}替换

            // The award text is appended only when Content is not empty.
            if (mail.Content != string.Empty)
            {
                message += string.Format(TextData.Instance["mail_get_award_fmt"], GetAwardListStr(mail.Content));
            }
            m_txtMessage.text = message;
        }
        //==================================是否已领取奔励显示==================================================
        if (mail.Type != 1)
        {
            m_btnGet.gameObject.SetActive(false);
        }
        else
        {
            // State 2 means claimed; OnGetAward sets it after a successful request.
            if (mail.State == 2)
            {
                m_txtGetAward.text = TextData.Instance["already_receive_award"];
                m_btnGet.interactable = false;
                m_txtGetAward.color = Color.gray;
            }
            else
            {
                m_txtGetAward.text = TextData.Instance["award_receive"];
            }
        }
    }


	private void OnGetAward()
	{
		HttpManager.SuccessHandler successHandler = delegate(LitJson.JsonData data) {
            TalkingGameManager.OnReward(data, "mailAward");
            GameData.Instance.CurrentPlayerData.UpdateAll(data);

            // The mail is marked claimed before the mailbox flag is recomputed and the list is
            // refreshed.
            m_mail.State = 2;
            GameData.Instance.CurrentPlayerData.mPlayerMails.RefreshCanReceiveAward();
            (m_scene as MessageScene).RefreshCurrentList();

			Dictionary<string, object> data2 = new Dictionary<string, object>();
			data2["content"] = m_mail.Content;
            data2["title"] = TextData.Instance["congratulate_get"];
			// The popup gets the mail's raw Content string and a congratulation title.
			SceneManager.Instance.PushScene("ItemPackScene", null, data2, true, true);
		};

        HttpManager.FailHandler failHandler = delegate(int errorCode)
        {
            // Every failure code shows the same message.
            UIUtils.ShowMessageBox(TextData.Instance["receive_fail"], "OK");
        };

        HttpClient.GetMailAward(m_mail.Id, successHandler, failHandler);
	}

}
