/*
 * Scrollable help popup. Enter looks up the text key passed in data["content"] through TextData,
 * sizes the scroll content to the text's preferred height, never less than the viewport height,
 * and scrolls to the top. Confirm pops the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class MessageBoxHelp : Britero.Scene
{
	private ScrollRect	m_scrollRect = null;
    private Text        m_txtContent = null;
	private Button		m_btnConfirm = null;

	public MessageBoxHelp()
	{
		CacheGroupName = "global";
	}

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Common/message_box_help");
		m_scrollRect			= FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_txtContent			= FindChildObject("txt_content").GetComponent<Text>();
		m_btnConfirm			= FindChildObject("btn_confirm").GetComponent<Button>();

        Scene.AddButtonAction(m_btnConfirm, delegate()
        {
            Britero.SceneManager.Instance.PopScene();
        });

		return RootObject;
	}
		
	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);
		m_txtContent.text = TextData.Instance[(string)data["content"]];

        float toLength = m_txtContent.preferredHeight;
        float rectHeight = (m_scrollRect.transform as RectTransform).rect.height;
        // Example: with a 400-high viewport, text 250 high gives 400 and no scrolling, while 900
        // gives 900.
        toLength = toLength < rectHeight ? rectHeight : toLength;

        RectTransform contentRect = (RectTransform)m_scrollRect.content.transform;
        contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, toLength);
        m_scrollRect.verticalNormalizedPosition = 1;
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}
}
