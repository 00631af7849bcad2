/*
 * A scroll list that builds cell UI lazily. Callers record cell layouts with AddCell, then call
 * EndFillList with the content size. EndFillList sets the start position, replaces the
 * ScrollRect's change listeners with one that clamps the position and runs DynamicCreateListCells,
 * and fires it once. On each scroll, built cells are shown or hidden by whether they overlap the
 * viewport. Unbuilt cells in view are created through CreateCellUIFunc, either at once or
 * staggered by 0.02 s per cell with GameUtils.DelayCall. ClearList drops all records and children
 * and resets the position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// Layout and state record for one entry: x and y are its anchor point in content coordinates, and
/// width, height and the anchors give its edges.
/// </summary>
public class DynamicListCell
{
    public float x = 0f;
    public float y = 0f;
    public float width = 0f;	// 用于左拉右拉时计算边宽
    public float height = 0f;	// 用于上拉下拉时计算边宽
    public float anchorsX = 0f; // 范围从0到1
    public float anchorsY = 0.5f; // 范围从0到1
    public GameObject cellUI = null; // 储存好按钮所生成的界⾯，当不为空时，表示已经生成过gui了;为空时表示未生成过
    public object cellData = null; // 储存按钮的信息
    public bool isCreating = false; // 表示此cell是否正在被创建
    public int col; // 越小表示越要先创建
}

//可动态创建的滚动列表
public class DynamicList
{
    /// <summary>
    /// The returned object is stored in cell.cellUI, and a non-null value marks the cell as built.
    /// </summary>
    public delegate GameObject CreateCellUIDelegate(GameObject parent, DynamicListCell cell);
    public delegate void ScrollValueChangedFunc(Vector2 data);

    //底层的ScrollRect
	private ScrollRect m_scrollRect;
    public ScrollValueChangedFunc ValueChangedFunc { get; set; }
    //存储cell信息
    private List<DynamicListCell> m_cells = new List<DynamicListCell>();
    //scroll view初始的位置
    private float m_initNormalizedPosition;

    public void SetScrollRect(ScrollRect scrollRect)
    {
        m_scrollRect = scrollRect;
    }

    public CreateCellUIDelegate CreateCellUIFunc { get; set; }

    //动态添加cell
    private void DynamicCreateListCells(Rect scrollRect, Vector2 contentSize, Vector2 normalizedPosition)
    {
        int index = 0;
        //遍历cell
        for (int i = 0, len = m_cells.Count; i < len; i++)
        {
            DynamicListCell cell = m_cells[i];

            // A cell with a pending delayed creation is skipped so it is not scheduled twice.
            if (cell.isCreating)
                continue;

            //水平滚动
            if (m_scrollRect.horizontal)
            {
                float hideWidth = contentSize.x - scrollRect.width; //content多于scrollRect宽度部分

                //计算当前cell的左右坐标
                float x = cell.x - hideWidth * normalizedPosition.x; //相对于scrollRect的坐标
                // With anchorsX 0 and width 100, that cell spans 50 to 150.
                float cell_l = x - cell.width * cell.anchorsX;
                float cell_r = x + cell.width * (1 - cell.anchorsX);

                //当cell已经生成时，判断此cell在view内部还是外部，此内容为隐藏或者显示其gui
                if (cell.cellUI != null)
                {
                    // Overlap test with strict comparisons: a cell that only touches a view edge
                    // counts as outside.
                    if (cell_r > 0 && cell_l < scrollRect.width)
                    {
                        if (!cell.cellUI.activeInHierarchy)
                        {
                            cell.cellUI.SetActive(true);
                            // The event fires only when a built cell becomes visible again, not
                            // when it is first created.
                            Britero.EventSystem.Instance.TriggerEvent("DynamicScrollCellActive", cell.cellUI);
                        }
                    }
                    else
                    {
                        if (cell.cellUI.activeInHierarchy)
                        {
                            cell.cellUI.SetActive(false);
                        }
                    }
                }
                //当cell未生成时，判断此cell在view内部还是外部，如果为外部，什么也不做，否则，当前cell生成
                else
                {
                    // Only cells beyond the right edge are skipped; unbuilt cells left of the view
                    // are still created.
                    if (cell_l > scrollRect.width)
                        continue;

                    // add 0.06f will fix some problem 
					if (index == 0 || normalizedPosition.x <= 0.06f || normalizedPosition.x >= 0.999f)
                    {
                        cell.cellUI = CreateCellUIFunc(m_scrollRect.content.gameObject, cell);
                    }
                    else
                    {
                        // Set before scheduling so later scroll events skip this cell until the
                        // delayed callback runs.
                        cell.isCreating = true;
                        GameUtils.DelayCall(0.02f * index, (JsonData data) =>
                            {
                                cell.cellUI = CreateCellUIFunc(m_scrollRect.content.gameObject, cell);
                                cell.isCreating = false;
                            });
                    }

                    index += 1;
                }
            }
            //垂直滚动
            else if (m_scrollRect.vertical)
            {
                float hideHeight = contentSize.y - scrollRect.height; //content多于scrollRect高度部分

                //计算当前cell的上下坐标，content左下角作为参考原点
                float y = contentSize.y + cell.y - hideHeight * normalizedPosition.y;	//相对于scrollRect的坐标
                float cell_down = y - cell.height * cell.anchorsY;
                float cell_up = y + cell.height * (1 - cell.anchorsY);

                if (cell.cellUI != null)
                {
                    if (cell_up > 0 && cell_down < scrollRect.height)
                    {
                        if (!cell.cellUI.activeInHierarchy)
                        {
                            cell.cellUI.SetActive(true);
                        }
                    }
                    else
                    {
                        if (cell.cellUI.activeInHierarchy)
                        {
                            cell.cellUI.SetActive(false);
                        }
                    }
                }
                else
                {
                    // Unlike the horizontal case, unbuilt cells beyond either edge are skipped.
                    if (cell_down > scrollRect.height || cell_up < 0)
                        continue;

                    //上下翻动时bug:左右滑动也会调用此方法，如果需要左右滑动，此处不能逻辑短路
                    if (index == 0 || Mathf.Abs(normalizedPosition.y - m_initNormalizedPosition) <= 0.001f)
                    {
                        cell.cellUI = CreateCellUIFunc(m_scrollRect.content.gameObject, cell);
                    }
                    else
                    {
                        cell.isCreating = true;
                        GameUtils.DelayCall(0.02f * index, (JsonData data) =>
                            {
                                cell.cellUI = CreateCellUIFunc(m_scrollRect.content.gameObject, cell);
                                cell.isCreating = false;
                            });
                    }

                    index += 1;
                }
            }
        }
    }

    /// <summary>
    /// Only records layout and data; no UI exists until EndFillList fires the scroll handler. The
    /// returned record is the one kept in the list.
    /// </summary>
    public DynamicListCell AddCell(object data, float x, float y, float cell_w, float cell_h, float anchorsX = 0, float anchorsY = 0.5f)
    {
        DynamicListCell cellInfo = new DynamicListCell();
        cellInfo.x = x;
        cellInfo.y = y;
        cellInfo.width = cell_w;
        cellInfo.height = cell_h;
        cellInfo.anchorsX = anchorsX;
        cellInfo.anchorsY = anchorsY;
        cellInfo.cellData = data;
        cellInfo.isCreating = false;

        m_cells.Add(cellInfo);
        return cellInfo;
    }

	//临时解决内存问题，动态设置背景
	public void UnloadList()
	{
		// Nothing is unloaded when the list is already empty.
		if (m_cells.Count > 0)
		{
			ClearList();
			Resources.UnloadUnusedAssets();
		}
	}

    /// <summary>
    /// Destroys every child of the content object as well as the records, then returns to the left
    /// or top start.
    /// </summary>
    public void ClearList()
    {
        m_cells.Clear();
        Britero.Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
        if (m_scrollRect.horizontal)
        {
            m_scrollRect.horizontalNormalizedPosition = 0;
            m_initNormalizedPosition = 0;
        }

        if (m_scrollRect.vertical)
        {
            m_scrollRect.verticalNormalizedPosition = 1;
            m_initNormalizedPosition = 1;
        }
    }
		
    /// <summary>
    /// Call this after all AddCell calls. The default of -1 means the start position: left for
    /// horizontal lists, top for vertical ones.
    /// </summary>
    public void EndFillList(Vector2 contentSize, float initNormalizedPosition = -1f)
    {
        m_scrollRect.content.sizeDelta = contentSize;
        if (m_scrollRect.horizontal)
        {
            // The int cast truncates toward zero, so any value from just above -2 up to -1 selects
            // the default.
            if ((int)initNormalizedPosition == -1)
            {
                m_scrollRect.horizontalNormalizedPosition = 0;
            }
            else
            {
                m_scrollRect.horizontalNormalizedPosition = initNormalizedPosition;
            }
            m_initNormalizedPosition = m_scrollRect.horizontalNormalizedPosition;
        }

        if (m_scrollRect.vertical)
        {
            if ((int)initNormalizedPosition == -1)
            {
                m_scrollRect.verticalNormalizedPosition = 1;
            }
            else
            {
                m_scrollRect.verticalNormalizedPosition = initNormalizedPosition;
            }

            m_initNormalizedPosition = m_scrollRect.verticalNormalizedPosition;
        }

        RectTransform parentTransform = m_scrollRect.gameObject.transform as RectTransform;
        // Removes every other listener on this ScrollRect; ValueChangedFunc is the hook for extra
        // handling.
        m_scrollRect.onValueChanged.RemoveAllListeners();
        m_scrollRect.onValueChanged.AddListener((Vector2 data) =>
            {
                //防止content超出边界
                float posX = data.x;
                float posY = data.y;
                // Only the scrolling axis is clamped, which keeps elastic overscroll from feeding
                // out-of-range positions into the visibility maths. ValueChangedFunc still
                // receives the raw values.
                if (m_scrollRect.horizontal)
                {
                    posX = posX < 0 ? 0 : posX > 1 ? 1 : posX;
                }
                else if (m_scrollRect.vertical)
                {
                    posY = posY < 0 ? 0 : posY > 1 ? 1 : posY;
                }

                // contentSize is captured from this call, so a changed content size needs another
                // EndFillList.
                DynamicCreateListCells(parentTransform.rect, contentSize, new Vector2(posX, posY));
                if (ValueChangedFunc != null)
                {
                    ValueChangedFunc(data);
                }
            });
        // Fired once so cells visible at the start position are built without waiting for user
        // input.
        m_scrollRect.onValueChanged.Invoke(new Vector2(m_scrollRect.horizontalNormalizedPosition, m_scrollRect.verticalNormalizedPosition));
    }
}
