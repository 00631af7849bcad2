/*
 * Shows a scrollable server picker and makes the chosen server the current one. Every Enter
 * rebuilds the whole list. FillList clears the scroll content. If there are servers logged into
 * before, it adds a title and those servers, then a title and all game servers. Items go into two
 * columns while a running vertical offset y is tracked. The final y becomes the content height.
 * Clicking an item passes its data to SetCurrentServer and goes back.
 */
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.UI;

public class ServerList : Scene
{
    private ScrollRect m_scrollRect;
    public ServerList()
        : base()
    {
        CacheGroupName = "login";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Login/server_list");
        m_scrollRect = FindChildObject("scroll_view").GetComponent<ScrollRect>();

        AddButtonAction("btn_back", () => { SceneManager.Instance.GoBack(); });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("StartBg");
        FillList();
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }

    public override void DidIn()
    {
    }

    public override void DidOut()
    {
        Hide();
    }

    /// <summary>
    /// Places a title with its centre half a height below y, then advances y by 1.2 heights.
    /// Example: y 0 and height 40 give an anchored y of -20, and y becomes 48.
    /// </summary>
    private void AddTitle(GameObject parent, string title, float x, ref float y)
    {
        GameObject go = InstantiatePrefab(parent, "UI/Login/server_group_title");
        Text txt_title = Scene.FindChildObject(go, "txt_server_group_title").GetComponent<Text>();
        txt_title.text = title;
        RectTransform rt = go.GetComponent<RectTransform>();
        float height = rt.rect.height;
        rt.anchoredPosition = new Vector2(x, -(y + height / 2));
        y += height * 1.2f;
    }

    /// <summary>
    /// Positions an item the same way as AddTitle but leaves y alone and returns the item's height,
    /// so the caller decides when a row is complete. The JSON must hold an int subServerId and a
    /// string name.
    /// </summary>
    private float AddServer(GameObject parent, LitJson.JsonData serverData, float x, float y)
    {
        GameObject go = InstantiatePrefab(parent, "UI/Login/server_item");
        Text txt_id = Scene.FindChildObject(go, "txt_server_id").GetComponent<Text>();
        txt_id.text = string.Format(TextData.Instance["server_id_fmt"], (int)serverData["subServerId"]);
        Text txt_name = Scene.FindChildObject(go, "txt_server_name").GetComponent<Text>();
        txt_name.text = (string)serverData["name"];
        RectTransform rt = go.GetComponent<RectTransform>();
        float height = rt.rect.height;
        rt.anchoredPosition = new Vector2(x, -(y + height / 2));
        Button btn = go.GetComponent<Button>();
        if (btn != null)
        {
            // Removing the existing listeners first leaves this handler as the button's only one.
            btn.onClick.RemoveAllListeners();
            // The lambda captures this item's own serverData, so each button selects its own
            // server.
            btn.onClick.AddListener(() => { OnServerItemButton(serverData); });
        }
        return height;
    }

    private void FillList()
    {
        GameObject go_viewport = m_scrollRect.content.gameObject;
        Rect r = m_scrollRect.content.rect;
        float width = r.width;

        Scene.RemoveAllChildren(go_viewport);
        // A normalized vertical position of 1 is the top, so the rebuilt list starts scrolled to
        // its first row.
        m_scrollRect.verticalNormalizedPosition = 1;
        float y = 0;

        int count = DraroMex.AppCenter.Instance.LoginedServers.Count;
        if (count > 0)
        {
            AddTitle(go_viewport, TextData.Instance["current_login"], 0, ref y);
            // Iterates backwards, so the last entry of LoginedServers is drawn first, in the left
            // column.
            for (int i = count - 1; i >= 0; i--)
            {
                // Drawn items alternate columns: the 1st, 3rd and so on go to -width/4, the rest
                // to +width/4. y advances by 1.2 heights after a right-column item, or by one
                // height after a final left-column item, so an odd count still ends below its last
                // row. Example with three items of height 50: the first two sit at y 0, y becomes
                // 60, the third sits at 60, and y ends at 110.
                bool isXEven = ((count - 1 - i) % 2 == 0);
                float x = width / 4;
                if (isXEven)
                {
                    x = -x;
                }
                LitJson.JsonData serverData = DraroMex.AppCenter.Instance.LoginedServers[i];
                float nh = AddServer(go_viewport, serverData, x, y);
                if (!isXEven)
                {
                    y += nh * 1.2f;
                }
                else if (i == 0)
                {
                    y += nh;
                }
            }
        }

        // The all-servers title is always added, even when GameServers is empty.
        AddTitle(go_viewport, TextData.Instance["all_servers"], 0, ref y);
        count = DraroMex.AppCenter.Instance.GameServers.Count;
        for (int i = count - 1; i >= 0; i--)
        {
            bool isXEven = ((count - 1 - i) % 2 == 0);
            float x = width / 4;
            if (isXEven)
            {
                x = -x;
            }
            LitJson.JsonData serverData = DraroMex.AppCenter.Instance.GameServers[i];
            float nh = AddServer(go_viewport, serverData, x, y);
            if (!isXEven)
            {
                y += nh * 1.2f;
            }
            else if (i == 0)
            {
                y += nh;
            }
        }

        // Keeps the content width and sets its height to the accumulated y, so the scroll range
        // covers every row.
        m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, y);
    }

    private void OnServerItemButton(LitJson.JsonData serverData)
    {
        // StartScene displays the chosen server from CurrentServer the next time it is entered.
        DraroMex.AppCenter.Instance.SetCurrentServer(serverData);
        SceneManager.Instance.GoBack();
    }
}
