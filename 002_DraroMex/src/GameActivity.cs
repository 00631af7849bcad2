/*
 * Represents one tab of the activity screen. It builds a toggle from a prefab under the scroll
 * content, joins it to the group, labels it from a text key, and links it to a page and a
 * selection callback. Turning the toggle on darkens the title and calls the callback with this
 * tab; turning it off turns the title white.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class GameActivity
{
    public Toggle m_toggle;
    public Text m_title;
    public GameObject m_redPoint;
    public GameActivityType m_type;
    public IGameActivityPage m_page;
    public OnSelectActivity m_action;

    /// <summary>
    /// Static and overwritten by every constructor with the fresh prefab's local position; all tabs
    /// share it as the starting point of the layout.
    /// </summary>
    public static Vector3 s_toggleDefaultPos;

    /// <summary>
    /// Set only by Hide and never cleared; layout code reads it to skip this tab.
    /// </summary>
    private bool m_isHidden = false;

    public GameActivity(Scene scene, ScrollRect scrollRect, ToggleGroup toggleGroup, GameActivityType type, IGameActivityPage page, OnSelectActivity action, string titleKey)
    {
        var parent = scrollRect.content.gameObject;
        m_toggle = scene.InstantiatePrefab(parent, "UI/activity/activity_toggle").GetComponent<Toggle>();
        s_toggleDefaultPos = m_toggle.transform.localPosition;
        m_toggle.name = "toggle_" + titleKey;
        m_toggle.group = toggleGroup;
        m_title = Scene.FindChildObject(m_toggle.gameObject, "txt_title").GetComponent<Text>();
        m_title.text = TextData.Instance[titleKey];
        m_redPoint = Scene.FindChildObject(m_toggle.gameObject, "img_prompt_icon");
        m_type = type;
        m_page = page;
        m_action = action;

        Scene.AddToggleAction(m_toggle, OnToggle);        
    }

    public void Hide()
    {
        m_toggle.gameObject.SetActive(false);
        m_isHidden = true;
    }

    public bool IsHidden()
    {
        return m_isHidden;
    }

    public void TrigToggle()
    {
        // Within a ToggleGroup, turning this toggle on switches the others off, so they receive
        // OnToggle(false).
        m_toggle.isOn = true;        
    }

    public void OnToggle(bool isOn)
    {
        if (isOn)
        {
            m_title.color = Color.black;
            m_action(this);
        }
        else
        {
            m_title.color = Color.white;
        }      
    }
}
