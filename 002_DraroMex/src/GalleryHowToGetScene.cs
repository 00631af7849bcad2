/*
 * Shows a popup row of cells, one for each item id the caller passes in, inside a horizontal
 * scroll view, and closes it from its back button. Create loads the prefab and caches the
 * controls. Each Enter clears the old cells and rebuilds the row from data, so one instance can
 * show different lists.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Britero;
using LitJson;

public class GalleryHowToGetScene : global::Britero.Scene
{
    private ScrollRect              m_scrollRect;
    private GameObject              m_panDowniconLeft;
    private GameObject              m_panDowniconRight;
    private Button                  m_btnBack;
        
    public GalleryHowToGetScene()
    {
        CacheGroupName = "gallery";
    }
    
    public override GameObject Create()
    {
        CreateFromPrefab( Game.Instance.PopupCanvasObject, "UI/Gallery/gallery_how_to_get" );
        
        m_scrollRect        = FindChildObject("scroll_rect").GetComponent<ScrollRect>();
        m_panDowniconLeft   = FindChildObject("pan_downicon_left");
        m_panDowniconRight  = FindChildObject("pan_downicon_right");
        m_btnBack           = FindChildObject("btn_back").GetComponent<Button>();
        
        AddButtonAction(m_btnBack, new UnityEngine.Events.UnityAction( () =>
        {
            SceneManager.Instance.PopScene( false );
        }), true);
        
        return RootObject;
    }
    
    /// <summary>
    /// Expects data to hold a List&lt;string&gt; under "dropList"; null data or a missing key
    /// throws before any cell is built.
    /// </summary>
    public override void Enter(string option, Dictionary<string,object> data)
    {
        base.Enter(option, data);
        
        RemoveAllChildren(m_scrollRect.content.gameObject);
        
        //drops
        List<string> dropList = (List<string>)data["dropList"];
        // Padding goes before the first cell and after every cell, so the row has a 10-unit margin
        // at both ends.
        float padding = 10;
        float x = padding;
        
        for(int ii=0; ii<dropList.Count; ii++)
        {
            GallerySectionCellPan pan = new GallerySectionCellPan();
            GameObject obj = pan.Create(this, m_scrollRect.content.gameObject);
            string dropItemId = dropList[ii];
            pan.RefreshData(dropItemId, ()=>
            {
            });
            
            obj.transform.localPosition = new Vector2(x, 0);
            // Advances by the cell's scaled width plus padding. Two cells 100 wide at scale 1 sit
            // at x 10 and 120, and x ends at 230.
            x += obj.GetComponent<RectTransform>().rect.width * obj.transform.localScale.x + padding;
        }
        
        // The content is widened to the full run so the last cell can be scrolled to; its height
        // is kept.
        m_scrollRect.content.sizeDelta = new Vector2(x, m_scrollRect.content.sizeDelta.y);
        
        UIUtils.SetScrollRrectListener(m_scrollRect, m_panDowniconRight, m_panDowniconLeft);
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }
}
