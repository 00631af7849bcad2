/*
 * Builds and drives a two-part loot-fragment page: a scrolling list of missiles or engines on one
 * side and, for the selected item, a detail area with its name, rating stars and one cell per
 * fragment slot. Create instantiates the prefab and caches its child widgets, and it must run
 * before anything else. RefreshData rebuilds the list from the player's fragment data for the
 * chosen filter and selects the top cell. Selecting a cell calls RefreashFragment, which lays out
 * owned and missing fragment cells. OnCombine checks the owned fragments, asks the server to
 * combine them, and then refreshes either the detail area or the whole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Britero;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class LootFragmentHomepagePan
{
    #region 成员变量
    private GameObject m_objectInstance = null;
    private Image m_bgImage = null;
    private Text m_txtMissileName = null;
    private Image m_imgMissile = null;
    private ScrollRect m_scrollRect = null;
    private GameObject m_panDownIconTop = null;
    private GameObject m_panDownIconDown = null;
    /// <summary>
    /// Six star images; RefreashFragment shows the first `rating` of them and hides the rest.
    /// </summary>
    private List<Image> m_imgStarList = null;

    /// <summary>
    /// Five placeholders that only mark positions: fragment cells are created next to them at their
    /// local positions. The values in FRAGMENT_COUNT_LIST index into this list.
    /// </summary>
    private List<GameObject> m_holderList = null;

    /// <summary>
    /// Height of the scroll content as authored in the prefab, read in Create before any cells
    /// exist; RefreshData never makes the content shorter than this.
    /// </summary>
    private float m_contentHeight = 0;
    private Scene m_scene = null;
    /// <summary>
    /// The selected cell and its item are always set together: by the first cell built in
    /// RefreshData, or by a cell's click handler. RefreashFragment and OnCombine read the item.
    /// </summary>
    private MissileCellPan m_selectedMissileCellPan = null;
    private Missile m_selectedMissile = null;

    private EquipmentCellPan m_selectedEngineCellPan = null;
    private Equipment m_selectedEngine = null;
    /// <summary>
    /// Holds the filter last passed to RefreshData or RefreashFragment; OnCombine branches on it,
    /// so one of those must run first.
    /// </summary>
    private LootFragmentBaseScene.FilterType m_currentFilterType;
    /// <summary>
    /// The row is picked by rating - 2, so only ratings 2 to 5 have a row. A row's length is the
    /// number of fragments needed to combine, and each value picks a holder. For example, rating 3
    /// uses holders 0, 1 and 4, which is three fragments, while rating 5 uses all five holders.
    /// </summary>
    private static readonly int[][] FRAGMENT_COUNT_LIST = new int[][] { 
        new int[] { 0, 1, 4 },              // 碎片等级占位索引  2
        new int[] { 0, 1, 4 },              // 3
        new int[] { 0, 1, 2, 3},          // 4
        new int[] { 0, 1, 2, 3, 4 } };  // 5

    private List<GameObject> m_fragmentCellList = null; // 用于清空上一次生成的pan
    #endregion

    #region 属性
    public GameObject ObjectInstance
    {
        get { return m_objectInstance; }
        set { m_objectInstance = value; }
    }

    #endregion

    #region 公有方法
    /// <summary>
    /// Instantiates the prefab under the scene root and caches every widget the other methods use.
    /// Returns the new root object.
    /// </summary>
    public GameObject Create(Scene scene)
    {
        this.m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/LootFragment/loot_fragment_homepage");

        m_bgImage = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_txtMissileName = Scene.FindChildObject(ObjectInstance, "txt_missile_name").GetComponent<Text>();
        m_imgMissile = Scene.FindChildObject(ObjectInstance, "img_missile").GetComponent<Image>();
        m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconTop = Scene.FindChildObject(ObjectInstance, "pan_down_icon_top");
        m_panDownIconDown = Scene.FindChildObject(ObjectInstance, "pan_down_icon_down");

        m_imgStarList = new List<Image>();
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star1").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star2").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star3").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star4").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star5").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star6").GetComponent<Image>());

        m_holderList = new List<GameObject>();
        m_holderList.Add(Scene.FindChildObject(ObjectInstance,"holder_missile1"));
        m_holderList.Add(Scene.FindChildObject(ObjectInstance,"holder_missile2"));
        m_holderList.Add(Scene.FindChildObject(ObjectInstance,"holder_missile3"));
        m_holderList.Add(Scene.FindChildObject(ObjectInstance,"holder_missile4"));
        m_holderList.Add(Scene.FindChildObject(ObjectInstance,"holder_missile5"));

        // Measured here, while the content still holds only what the prefab put in it.
        m_contentHeight = m_scrollRect.content.rect.height;

        m_fragmentCellList = new List<GameObject>();

        return ObjectInstance;
    }

    #region 刷新scrollview的list
    /// <summary>
    /// Rebuilds the left-hand list for the given filter. With any filter other than Missile or
    /// Engine, it only clears the list and records the filter.
    /// </summary>
    public void RefreshData(LootFragmentBaseScene.FilterType filterType)
    {
        m_currentFilterType = filterType;

        PlayerFragments playerFragments = GameData.Instance.CurrentPlayerData.mPlayerFragments;
        Dictionary<string, List<Fragment>> missileFragments = playerFragments.MissileFragments;
        Dictionary<string, List<Fragment>> engineFragments = playerFragments.EngineFragments;
        Dictionary<string, List<Fragment>> fragments = null;
        if (m_currentFilterType == LootFragmentBaseScene.FilterType.Missile)
        {
            fragments = missileFragments;
        }
        else if (m_currentFilterType == LootFragmentBaseScene.FilterType.Engine)
        {
            fragments = engineFragments;
        }

        // Removes the cells from the previous call; without this, a new list would be stacked over
        // the old one.
        Scene.RemoveAllChildren(m_scrollRect.content.gameObject);

        if (filterType == LootFragmentBaseScene.FilterType.Missile)
        {
            List<string> missileKeyList = new List<string>(fragments.Keys);

            //默认导弹存进去
            string defaultMissile = ((int)DataMgr.Instance.GameServerConfig["loot_reserve_missile_id"]).ToString();
            // The reserve item from the server config is always listed, even with no fragments.
            // This keeps the list non-empty, so the first-cell selection below always happens.
            if (!missileKeyList.Contains(defaultMissile))
                missileKeyList.Add(defaultMissile);

            missileKeyList.Sort();//按照升序、数字从小到大排列

            // Cells are anchored and pivoted at the top centre and stacked downward with a 10-unit
            // gap. For example, three cells 100 units tall land at y = -10, -120 and -230, which
            // leaves itemInitPosY at -340.
            int deltaY = 10;
            float itemInitPosY = -deltaY;
            // Walks the sorted keys from last to first, so the last key after sorting sits at the
            // top of the list.
            for (int i = missileKeyList.Count - 1; i >= 0; i--)
            {
                MissileCellPan missileCellPan = new MissileCellPan();
                GameObject viewInstance = missileCellPan.Create(m_scene, m_scrollRect.content.gameObject);
                ((RectTransform)viewInstance.transform).anchorMin = new Vector2(0.5f, 1f);
                ((RectTransform)viewInstance.transform).anchorMax = new Vector2(0.5f, 1f);
                ((RectTransform)viewInstance.transform).pivot = new Vector2(0.5f, 1f);
                viewInstance.transform.localPosition = new Vector3(0, itemInitPosY, 0);
                // Moves the next cell below this one by the cell's own height plus the gap.
                itemInitPosY -= ((RectTransform)viewInstance.transform).rect.height + deltaY;

                Missile missile = Missile.MakeDummyMissile(missileKeyList[i]);
                // Each iteration declares its own missileCellPan and missile, so each click
                // handler captures its own cell rather than the last one built.
                missileCellPan.RefreshData(missile, delegate
                {
                    // A click on the cell that is already selected does nothing, so the detail
                    // area is not rebuilt.
                    if (m_selectedMissileCellPan == missileCellPan)
                        return;
                    // Deselecting the previous cell relies on the first-cell block below having
                    // already set a selection by the time any click can arrive.
                    m_selectedMissileCellPan.ChangeSelectState(false, m_selectedMissile);
                    m_selectedMissileCellPan = missileCellPan;
                    m_selectedMissileCellPan.ChangeSelectState(true, missile);
                    m_selectedMissile = missile;

                    RefreashFragment(filterType);
                });
                // The first cell built, which is the top one, is selected at once and fills the
                // detail area.
                if (i == missileKeyList.Count - 1)
                {
                    m_selectedMissileCellPan = missileCellPan;
                    m_selectedMissile = missile;
                    m_selectedMissileCellPan.ChangeSelectState(true, missile);
                    RefreashFragment(filterType);
                }

            }
            // 设置双指移动范围
            itemInitPosY = m_contentHeight > -itemInitPosY ? m_contentHeight : -itemInitPosY;
            // The content height is the larger of the authored height and the stacked height. In
            // the example above that is max(m_contentHeight, 340), so the list can only scroll
            // when the cells overflow the authored area.
            m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, itemInitPosY);

            // Scrolls the rebuilt list back to its top.
            m_scrollRect.verticalNormalizedPosition = 1f;
            UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconTop, m_panDownIconDown);//设置上下箭头是否显示
        }
        else if (filterType == LootFragmentBaseScene.FilterType.Engine)
        {
            #region 引擎
            // Engine branch: the same flow as the missile branch, using the reserve engine id,
            // EquipmentCellPan and dummy equipment.
            List<string> engineKeyList = new List<string>(fragments.Keys);
            string defaultEngine = ((int)DataMgr.Instance.GameServerConfig["loot_reserve_engine_id"]).ToString();
            if (!engineKeyList.Contains(defaultEngine))
                engineKeyList.Add(defaultEngine);
            engineKeyList.Sort();//按照升序、数字从小到大排列

            int deltaY = 10;
            float itemInitPosY = -deltaY;
            for (int i = engineKeyList.Count - 1; i >= 0; i--)
            {
                EquipmentCellPan engineCellPan = new EquipmentCellPan();
                GameObject viewInstance = engineCellPan.Create(m_scene, m_scrollRect.content.gameObject);
                ((RectTransform)viewInstance.transform).anchorMin = new Vector2(0.5f, 1f);
                ((RectTransform)viewInstance.transform).anchorMax = new Vector2(0.5f, 1f);
                ((RectTransform)viewInstance.transform).pivot = new Vector2(0.5f, 1f);
                viewInstance.transform.localPosition = new Vector3(0, itemInitPosY, 0);
                itemInitPosY -= ((RectTransform)viewInstance.transform).rect.height + deltaY;

                Equipment engine = Equipment.MakeDummyEquipment(engineKeyList[i]);
                // This engine's click handler follows the same selection rules as the missile one.
                engineCellPan.RefreshData(engine, delegate
                {
                    if (m_selectedEngineCellPan == engineCellPan)
                        return;
                    m_selectedEngineCellPan.ChangeSelectState(false, m_selectedEngine);
                    m_selectedEngineCellPan = engineCellPan;
                    m_selectedEngineCellPan.ChangeSelectState(true, engine);
                    m_selectedEngine = engine;

                    RefreashFragment(filterType);
                });
                if (i == engineKeyList.Count - 1)
                {
                    m_selectedEngineCellPan = engineCellPan;
                    m_selectedEngine = engine;
                    m_selectedEngineCellPan.ChangeSelectState(true, engine);//第一次刷新数据时选择第一个cell
                    RefreashFragment(filterType);
                }
            }
            // 设置双指移动范围
            itemInitPosY = m_contentHeight > -itemInitPosY ? m_contentHeight : -itemInitPosY;
            m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, itemInitPosY);

            m_scrollRect.verticalNormalizedPosition = 1f;
            UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconTop, m_panDownIconDown);//设置上下箭头是否显示
            #endregion
        }
    }
    #endregion

    #region 刷新选择导弹后右边的碎片
    /// <summary>
    /// Fills the detail area for the selected item of the given filter. Before rebuilding, it
    /// destroys the fragment cells made by the previous call.
    /// </summary>
    public void RefreashFragment(LootFragmentBaseScene.FilterType filterType)
    {
        m_currentFilterType = filterType;

        if (filterType == LootFragmentBaseScene.FilterType.Missile)
        {
            // The rating must be 2 to 5, because it indexes FRAGMENT_COUNT_LIST and the background
            // list at rating - 2.
            int rating = (int)m_selectedMissile.StaticData["rating"];

            m_bgImage.sprite = UIUtils.GetUISprite(BlackmarketFighterResultScene.ImageBgList[rating - 2]);
            m_txtMissileName.text = m_selectedMissile.GetName();
            m_txtMissileName.color = UIUtils.GetRatingColor(rating);
            m_imgMissile.sprite = UIUtils.GetMissileSprite(m_selectedMissile);
            m_imgMissile.SetNativeSize();

            for (int i = 0; i < m_imgStarList.Count; i++)
            {
                // Rating 4 lights stars 1 to 4 and hides stars 5 and 6.
                m_imgStarList[i].enabled = i < rating;
            }

            //当切换导弹时,要把上一次的清空
            for (int i = 0; i < m_fragmentCellList.Count; i++)
            {
                UnityEngine.GameObject.Destroy(m_fragmentCellList[i]);
            }
            m_fragmentCellList.Clear();

            int index = 0;
            // index counts fragment slots (0, 1, 2, ...), while holderIndex picks the position.
            // For rating 3 the slots 0, 1 and 2 land on holders 0, 1 and 4.
            foreach (int holderIndex in FRAGMENT_COUNT_LIST[rating - 2])
            {
                GameObject holder = m_holderList[holderIndex];

                string missileKey = m_selectedMissile.MissileKey; //字符串的第一位固定为1
                // Builds the fragment type id: "1", the first two characters of the key, the
                // one-based slot number, then key characters 3 and 4 (key character 2 is dropped).
                // For example, key "20312" at slot 0 gives "1" + "20" + "1" + "12" = "120112". The
                // key must be at least five characters long.
                string fragmentKey = "1" + missileKey.Substring(0, 2) + (index + 1) + missileKey.Substring(3, 2);
                PlayerFragments playerFragments = GameData.Instance.CurrentPlayerData.mPlayerFragments;
                List<Fragment> fragmentList = null;
                // fragmentList stays null when the player owns no fragments of this missile, and
                // that null is treated as "not owned".
                if (playerFragments.MissileFragments.ContainsKey(m_selectedMissile.MissileKey))
                {
                    fragmentList = playerFragments.MissileFragments[m_selectedMissile.MissileKey];
                }
                Fragment missileFragment = fragmentList == null ? null : PlayerFragments.GetFragmentByTypeId(fragmentList, fragmentKey);

                if (missileFragment == null)
                {
                    LootFragmentCellEmptyPan lootFragmentCellEmptyPan = new LootFragmentCellEmptyPan();

                    // The cell is parented to the holder's parent, so the copied local position
                    // puts it on the holder's spot.
                    GameObject instance = lootFragmentCellEmptyPan.Create(m_scene, holder.transform.parent.gameObject);
                    instance.transform.localPosition = holder.transform.localPosition;
                    // A missing slot gets an empty cell that, when clicked, opens the list of
                    // players who own this fragment.
                    lootFragmentCellEmptyPan.RefreshData(index + 1, delegate
                    {
                        // The first owned fragment of the same item is sent along; it is an empty
                        // string when none is owned.
                        string ownFragmentKey = fragmentList == null ? string.Empty : fragmentList[0].TypeId;

                        Dictionary<string, List<FragmentOwner>> fragmentOwnerDict = GameData.Instance.CurrentPlayerData.mPlayerFragmentOwners.FragmentOwners;
                        // Owners already cached for this fragment key allow a direct scene change
                        // with no request.
                        if (fragmentOwnerDict.ContainsKey(fragmentKey))
                        {
                            Dictionary<string, object> args = new Dictionary<string, object>();
                            args["fragmentKey"] = fragmentKey;
                            args["ownFragmentKey"] = ownFragmentKey;
                            args["missileKey"] = missileKey;
                            SceneManager.Instance.ChangeToScene("LootFragmentEnemyListScene", null, args);
                        }
                        else
                        {
                            // Otherwise the owners are fetched first. The reply is merged into
                            // player data before the scene change, so the next scene finds them in
                            // the cache.
                            HttpClient.GetFragmentOwner(ownFragmentKey, fragmentKey, delegate(JsonData jsonData)
                            {
                                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

                                Dictionary<string, object> args = new Dictionary<string, object>();
                                args["fragmentKey"] = fragmentKey;
                                args["ownFragmentKey"] = ownFragmentKey;
                                args["missileKey"] = missileKey;
                                SceneManager.Instance.ChangeToScene("LootFragmentEnemyListScene", null, args);
                            });
                        }
                    });

                    m_fragmentCellList.Add(instance);
                }
                else
                {
                    LootFragmentCellPan lootFragmentCellPan = new LootFragmentCellPan();

                    GameObject instance = lootFragmentCellPan.Create(m_scene, holder.transform.parent.gameObject);
                    instance.transform.localPosition = holder.transform.localPosition;
                    // An owned slot shows its one-based number and the owned count, Num.
                    lootFragmentCellPan.RefreshMissileData(m_selectedMissile, index + 1, missileFragment.Num);

                    m_fragmentCellList.Add(instance);
                }

                index += 1;
            }

        }
        else if (filterType == LootFragmentBaseScene.FilterType.Engine)
        {
            // Engine branch: the same layout as the missile branch, using the engine's icon,
            // EquipmentKey and EngineFragments.
            int rating = (int)m_selectedEngine.StaticData["rating"];

            m_bgImage.sprite = UIUtils.GetUISprite(BlackmarketFighterResultScene.ImageBgList[rating - 2]);
            m_txtMissileName.text = m_selectedEngine.GetName();
            m_txtMissileName.color = UIUtils.GetRatingColor(rating);
            m_imgMissile.sprite = UIUtils.GetEquipmentIconSprite(m_selectedEngine);
            m_imgMissile.SetNativeSize();

            for (int i = 0; i < m_imgStarList.Count; i++)
            {
                m_imgStarList[i].enabled = i < rating;
            }

            //当切换引擎时,要把上一次的清空
            for (int i = 0; i < m_fragmentCellList.Count; i++)
            {
                UnityEngine.GameObject.Destroy(m_fragmentCellList[i]);
            }
            m_fragmentCellList.Clear();

            int index = 0;
            foreach (int holderIndex in FRAGMENT_COUNT_LIST[rating - 2])
            {
                GameObject holder = m_holderList[holderIndex];

                string engineKey = m_selectedEngine.EquipmentKey;
                // 字符串的第一位固定为1
                string fragmentKey = "1" + engineKey.Substring(0, 2) + (index + 1) + engineKey.Substring(3, 2);
                PlayerFragments playerFragments = GameData.Instance.CurrentPlayerData.mPlayerFragments;

                List<Fragment> fragmentList = null;
                if (playerFragments.EngineFragments.ContainsKey(m_selectedEngine.EquipmentKey))
                {
                    fragmentList = playerFragments.EngineFragments[m_selectedEngine.EquipmentKey];
                }
                Fragment missileFragment = fragmentList == null ? null : PlayerFragments.GetFragmentByTypeId(fragmentList, fragmentKey);
                if (missileFragment == null)
                {
                    LootFragmentCellEmptyPan lootFragmentCellEmptyPan = new LootFragmentCellEmptyPan();

                    GameObject instance = lootFragmentCellEmptyPan.Create(m_scene, holder.transform.parent.gameObject);
                    instance.transform.localPosition = holder.transform.localPosition;
                    // Same as the missile empty cell, except that the scene argument is named
                    // "engineKey" instead of "missileKey".
                    lootFragmentCellEmptyPan.RefreshData(index + 1, delegate
                    {
                        string ownFragmentKey = fragmentList == null ? string.Empty : fragmentList[0].TypeId;

                        Dictionary<string, List<FragmentOwner>> fragmentOwnerDict = GameData.Instance.CurrentPlayerData.mPlayerFragmentOwners.FragmentOwners;
                        if (fragmentOwnerDict.ContainsKey(fragmentKey))
                        {
                            Dictionary<string, object> args = new Dictionary<string, object>();
                            args["fragmentKey"] = fragmentKey;
                            args["ownFragmentKey"] = ownFragmentKey;
                            args["engineKey"] = engineKey;
                            SceneManager.Instance.ChangeToScene("LootFragmentEnemyListScene", null, args);
                        }
                        else
                        {
                            HttpClient.GetFragmentOwner(ownFragmentKey, fragmentKey, delegate(JsonData jsonData)
                            {
                                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

                                Dictionary<string, object> args = new Dictionary<string, object>();
                                args["fragmentKey"] = fragmentKey;
                                args["ownFragmentKey"] = ownFragmentKey;
                                args["engineKey"] = engineKey;
                                SceneManager.Instance.ChangeToScene("LootFragmentEnemyListScene", null, args);
                            });
                        }
                    });

                    m_fragmentCellList.Add(instance);
                }
                else
                {
                    LootFragmentCellPan lootFragmentCellPan = new LootFragmentCellPan();

                    GameObject instance = lootFragmentCellPan.Create(m_scene, holder.transform.parent.gameObject);
                    instance.transform.localPosition = holder.transform.localPosition;
                    lootFragmentCellPan.RefreshEngineData(m_selectedEngine, index + 1, missileFragment.Num);

                    m_fragmentCellList.Add(instance);
                }

                index += 1;
            }

        }
    }
    #endregion

    #region 碎片拼合
    /// <summary>
    /// Combines the selected item's fragments. type is passed through to the server unchanged.
    /// Depends on m_currentFilterType and the selection set by the refresh methods.
    /// </summary>
    public void OnCombine(int type)
    {
        int needFragmentNum = 0;
        List<Fragment> ownFragmentList = null;
        if (m_currentFilterType == LootFragmentBaseScene.FilterType.Missile)
        {
            int rating = (int)this.m_selectedMissile.StaticData["rating"];
            // The number of fragments needed is the length of the rating's row, for example 3 for
            // rating 2 or 3 and 5 for rating 5.
            needFragmentNum = LootFragmentHomepagePan.FRAGMENT_COUNT_LIST[rating - 2].Length;

            PlayerFragments playerFragments = GameData.Instance.CurrentPlayerData.mPlayerFragments;
            if (playerFragments.MissileFragments.ContainsKey(this.m_selectedMissile.MissileKey))
            {
                ownFragmentList = playerFragments.MissileFragments[this.m_selectedMissile.MissileKey];
            }
        }
        else if (m_currentFilterType == LootFragmentBaseScene.FilterType.Engine)
        {
            int rating = (int)this.m_selectedEngine.StaticData["rating"];
            needFragmentNum = LootFragmentHomepagePan.FRAGMENT_COUNT_LIST[rating - 2].Length;

            PlayerFragments playerFragments = GameData.Instance.CurrentPlayerData.mPlayerFragments;
            if (playerFragments.EngineFragments.ContainsKey(this.m_selectedEngine.EquipmentKey))
            {
                ownFragmentList = playerFragments.EngineFragments[this.m_selectedEngine.EquipmentKey];
            }
        }

        // 碎片不足
        if (ownFragmentList == null || ownFragmentList.Count < needFragmentNum)
        {
            // The check above compares how many entries the owned list has, not the sum of their
            // Num counts. It stops before any request is sent.
            UIUtils.ShowPrompt(m_scene, "no_enough_fragment");
            return;
        }

        // 发送请求
        string keyToCombine = null;
        if (m_currentFilterType == LootFragmentBaseScene.FilterType.Missile)
        {
            keyToCombine = m_selectedMissile.MissileKey;
        }
        else if (m_currentFilterType == LootFragmentBaseScene.FilterType.Engine)
        {
            keyToCombine = m_selectedEngine.EquipmentKey;
        }
        // keyToCombine stays null if the filter is neither Missile nor Engine, but the check above
        // already returns in that case, because ownFragmentList is then null.
        HttpClient.CombineFragment(keyToCombine, type, delegate(JsonData jsonData) 
        {
            //拼合成功后跳转到拼合成功场景
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

            Dictionary<string, object> args = new Dictionary<string, object>();
            args["currentFilterType"] = this.m_currentFilterType;
            args["selectedMissile"] = this.m_selectedMissile;
            args["selectedEngine"] = this.m_selectedEngine;

            // The success scene is given both selections. Either one can be null if that filter
            // was never shown.
            SceneManager.Instance.PushScene("LootFragmentCombineSuccessScene", null, args);

            // 刷新碎片界面
            PlayerFragments playerFragments = GameData.Instance.CurrentPlayerData.mPlayerFragments;
            Dictionary<string, List<Fragment>> missileFragments = playerFragments.MissileFragments;
            Dictionary<string, List<Fragment>> engineFragments = playerFragments.EngineFragments;
            if (m_currentFilterType == LootFragmentBaseScene.FilterType.Missile)
            {
                // If fragments of the item remain, only the detail area is redrawn. If the item's
                // entry is gone, the whole list is rebuilt, which selects the top cell again.
                if (missileFragments.ContainsKey(this.m_selectedMissile.MissileKey))
                {
                    this.RefreashFragment(this.m_currentFilterType);
                }
                else
                {
                    this.RefreshData(this.m_currentFilterType);
                }
            }
            else if (m_currentFilterType == LootFragmentBaseScene.FilterType.Engine)
            {
                if (engineFragments.ContainsKey(this.m_selectedEngine.EquipmentKey))
                {
                    this.RefreashFragment(this.m_currentFilterType);
                }
                else
                {
                    this.RefreshData(this.m_currentFilterType);
                }
            }

        });  // end of HttpClient.CombineFragment
    }
    #endregion

    #endregion
}
