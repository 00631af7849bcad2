/*
 * Two popups for redeem codes. GiftExchangeScene reads the typed code, prompts if it is empty, and
 * sends it through HttpClient.GetAwardWithCode. On cmd 0 it pops itself and pushes
 * GiftExchangeAwardScene with awardStr under "award"; otherwise it clears the input and shows an
 * error prompt keyed by cmd. GiftExchangeAwardScene reuses the black market gift info prefab,
 * hides every button except confirm, and hosts a GiftExchangeAwardPan. The pan parses the award
 * string and stacks separators and reward cells vertically in a scroll view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Britero;

#region gift_exchange_award_pan

/// <summary>
/// Create must be called before RefreshData, since it caches the scene and child components that
/// RefreshData uses.
/// </summary>
public class GiftExchangeAwardPan
{
	// property
	public GameObject ObjectInstance { get; set; }

    // private member
    private Text        m_txtGiftInformation = null;
    private ScrollRect  m_scrollRect = null;
    private GameObject  m_panDownIconDown = null;
    private Britero.Scene m_scene = null;

    // function
    public GameObject Create(Britero.Scene scene)
    {
        m_scene = scene;

		ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Blackmarket/blackmarket_gift_info_pan", true);

        m_txtGiftInformation = Britero.Scene.FindChildObject(ObjectInstance, "txt_gift_information").GetComponent<Text>();
        m_scrollRect = Britero.Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconDown = Britero.Scene.FindChildObject(ObjectInstance, "pan_downIcon_down");

        return ObjectInstance;
    }

    /// <summary>
    /// Parses "id:count" pairs separated by commas; "a:3,b:1" yields (a,3) and (b,1). A non-numeric
    /// count makes int.Parse throw, and a pair without a colon throws on the index.
    /// </summary>
    public void RefreshData(string award)
    {
        List<AwardData> awardDataList = new List<AwardData>();

        string[] awards = award.Split(',');
        for (int i = 0; i < awards.Length; ++i)
        {
            string[] tAwardInfo = awards[i].Split(':');
            awardDataList.Add(new AwardData(tAwardInfo[0], int.Parse(tAwardInfo[1])));
        }

        RefreshData(awardDataList);
        m_txtGiftInformation.text = TextData.Instance["bloodwar_reward_information"];
    }
		
    /// <summary>
    /// Rebuilds the content, stacking downward from its top with totalHeight as the negative
    /// running bottom: separator, cell, separator, and so on, with a final separator.
    /// </summary>
    public void RefreshData(List<AwardData> awardDataList)
    {
        Scene.RemoveAllChildren(m_scrollRect.content.gameObject);

        m_scrollRect.horizontalNormalizedPosition = 0;
        m_scrollRect.verticalNormalizedPosition = 1;

        float totalHeight = 0;
        for (int i = 0; i < awardDataList.Count; ++i)
        {
            string type = awardDataList[i].id;
            int count = awardDataList[i].count;

            // Example: separators 10 high and cells 100 high give the first separator centre at -5
            // and the cell centre at -60, and after the final separator totalHeight is -120.
            totalHeight = AddSeparate(totalHeight);

            BlackmarketGiftCellPan cellPan = new BlackmarketGiftCellPan();

            GameObject viewObj = cellPan.Create(m_scene, m_scrollRect.content.gameObject);
            cellPan.RefreshData(type, count);
            float height = (viewObj.transform as RectTransform).rect.height;
            // Items are placed by their centre, half their height below the running bottom.
            viewObj.transform.localPosition = new Vector3(0,totalHeight - height / 2);

            totalHeight -= height;
        }

        totalHeight = AddSeparate(totalHeight);

        // scroll reset
        float rect_height = ((m_scrollRect.transform as RectTransform).rect.height);
        // Content height is the stacked height or the viewport height, whichever is larger, so a
        // short list still fills the view.
        totalHeight = -totalHeight > rect_height ? -totalHeight : rect_height;

        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, totalHeight);

        UIUtils.SetScrollRrectListener(m_scrollRect, null, m_panDownIconDown, true);

        m_txtGiftInformation.text = TextData.Instance["bloodwar_reward_information"];
    }

    /// <summary>
    /// Returns the new running bottom after the separator.
    /// </summary>
    private float AddSeparate(float totalHeight)
    {
        GameObject viewObj = m_scene.InstantiatePrefab(m_scrollRect.content.gameObject, "UI/Blackmarket/blackmarket_gift_info_separate", true);
        float height = (viewObj.transform as RectTransform).rect.height;
        viewObj.transform.localPosition = new Vector3(0, totalHeight - height / 2);
        return totalHeight - height;
    }
}
#endregion

public class GiftExchangeScene : Britero.Scene
{
	private InputField	m_inputExchangePassword = null;
	private Button		m_btnCancel = null;
	private Button		m_btnExchange = null;

	public GiftExchangeScene()
	{
		CacheGroupName = "global";
	}

	public override GameObject Create()
	{	
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/system_exchange_gift");

		m_inputExchangePassword = FindChildObject("input_exchange_password").GetComponent<InputField>();
		m_btnCancel				= FindChildObject("btn_cancel").GetComponent<Button>();
		m_btnExchange			= FindChildObject("btn_exchange").GetComponent<Button>();

        Scene.AddButtonAction(m_btnCancel, delegate()
        {
            Britero.SceneManager.Instance.PopScene();
        });

        Scene.AddButtonAction(m_btnExchange, delegate()
        {
            string code = m_inputExchangePassword.text;
            if (code == null || code == string.Empty)
            {
                UIUtils.ShowPrompt(this, "please_input_code");
                return;
            }

            HttpClient.GetAwardWithCode(code,
                (JsonData data) =>
                {
                    // Player data is updated from the response before cmd is checked, so it also
                    // happens on failure.
                    GameData.Instance.CurrentPlayerData.UpdateAll(data);

                    int cmd = (int)data["cmd"];
                    if (cmd != 0)
                    {
                        m_inputExchangePassword.text = string.Empty;
                        // The prompt key suffix is cmd - 1; cmd 2 gives "exchange_error_code1".
                        UIUtils.ShowPrompt(this, "exchange_error_code" + (cmd -1));
                    }
                    else
                    {
                        // Popping first lets the award popup replace the exchange popup rather
                        // than sit above it.
                        Britero.SceneManager.Instance.PopScene();
                        Dictionary<string, object> sceneData = new Dictionary<string,object>();
                        sceneData["award"] = (string)data["awardStr"];
                        Britero.SceneManager.Instance.PushScene("GiftExchangeAwardScene", null, sceneData);
                    }
                }
            );
        });

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		// The input is cleared on every Enter, so a reopened popup never shows the last code.
		m_inputExchangePassword.text = string.Empty;
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}
}

public class GiftExchangeAwardScene : Britero.Scene
{
	// private member
    private GiftExchangeAwardPan m_giftExchangeAwardPan;
		
	public GiftExchangeAwardScene()
	{
		CacheGroupName = "global";
	}

	/// <summary>
	/// Only confirm stays visible, and the pan is placed at the holder's local position.
	/// </summary>
	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Blackmarket/blackmarket_gift_info");

        Button btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
        btnConfirm.gameObject.SetActive(true);
        GameObject btnGet = FindChildObject("btn_get");
        GameObject btnBuy = FindChildObject("btn_buy");
        GameObject btnBack = FindChildObject("btn_back");

        btnGet.SetActive(false);
        btnBuy.SetActive(false);
        btnBack.SetActive(false);

        GameObject holderGiftInfoPan = FindChildObject("holder_gift_info_pan");

		m_giftExchangeAwardPan = new GiftExchangeAwardPan();
        GameObject goGiftInfoPan = m_giftExchangeAwardPan.Create(this);
        goGiftInfoPan.transform.localPosition = holderGiftInfoPan.transform.localPosition;

        Scene.AddButtonAction(btnConfirm, delegate()
        {
			Britero.SceneManager.Instance.PopScene();
        });

		return RootObject;
	}

	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

        // Enter needs data with an "award" string in the format RefreshData parses.
        m_giftExchangeAwardPan.RefreshData((string)data["award"]);
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}

    public override void OnLostTop(bool isHide)
    {
        // The root is hidden only when the scene manager asks for it while another scene covers
        // this one.
        if (isHide)
            RootObject.SetActive(false);
    }

    public override void OnBecomeTop(bool needRefresh)
    {
        RootObject.SetActive(true);
    }
}
