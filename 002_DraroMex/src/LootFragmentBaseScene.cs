/*
 * Hosts the fragment-loot screen, where two toggles switch the list between missile and engine
 * fragments and a homepage panel does the listing and combining. Enter adds the shared background
 * and info-bar scenes and creates that panel once. It then either reapplies the current filter
 * when the data holds a "reinit" key or just refreshes the panel's fragments. Selecting a filter
 * recolors the toggle labels, refreshes the panel and rebinds the two combine buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class LootFragmentBaseScene : Scene
{
    #region widgets
    Toggle m_toggleMissile;
    Toggle m_toggleEngine;

    Text m_strMissile;
    Text m_strEngine;

    Button m_btnBack;
    Button m_btnQuickCombine;
    Button m_btnCombine;
    #endregion

    LootFragmentHomepagePan m_lootFragmentHomepagePan;


    public enum FilterType
    {
        Missile,
        Engine,
    }

    /// <summary>
    /// Kept across Enter calls, so returning to the scene shows the filter last chosen; Create sets
    /// it to Missile.
    /// </summary>
    FilterType m_currentFilter;
    static readonly Color defaultToggleTextColor = new Color(1.0f, 0.9764706f, 0.7294118f);

    public LootFragmentBaseScene()
    {
        this.CacheGroupName = "lootFragment";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/LootFragment/loot_fragment_base");

        m_toggleMissile = FindChildObject("toggle_missile").GetComponent<Toggle>();
        AddToggleAction(m_toggleMissile, OnToggleMissile);
        m_strMissile = FindChildObject("str_missile").GetComponent<Text>();
        m_toggleEngine = FindChildObject("toggle_engine").GetComponent<Toggle>();
        AddToggleAction(m_toggleEngine, OnToggleEngine);
        m_strEngine = FindChildObject("str_engine").GetComponent<Text>();

        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
        m_btnQuickCombine = FindChildObject("btn_quick_combine").GetComponent<Button>();
        m_btnCombine = FindChildObject("btn_combine").GetComponent<Button>();


        UnityEngine.Events.UnityAction actionBack = () =>
            {
                SceneManager.Instance.GoBack();
            };
        AddButtonAction(m_btnBack, actionBack, true);


        AddButtonAction("btn_help",
            () =>
            {
                UIUtils.ShowHelp("help_loot_fragment");
            }, true);

        m_currentFilter = FilterType.Missile;

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("LootFragmentBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");

        if (m_lootFragmentHomepagePan == null)
        {
            m_lootFragmentHomepagePan = new LootFragmentHomepagePan();
            m_lootFragmentHomepagePan.Create(this);
        }

        // Only the presence of the key matters, not its value. The reinit path runs RefreshData
        // through the toggle handlers, while the other path leaves the buttons as they were bound.
        if (data != null && data.ContainsKey("reinit"))
        {
            ChangeFilter(m_currentFilter);
        }
        else
        {
            m_lootFragmentHomepagePan.RefreashFragment(m_currentFilter);
        }
    }

    public override void Exit()
    {
        m_anim.SetTrigger("out");
    }

    void RefreshData()
    {
        m_lootFragmentHomepagePan.RefreshData(m_currentFilter);

        // Quick combine and combine both go to the panel's OnCombine, with argument 2 and 1
        // respectively; the closures are rebound on each refresh.
        UnityEngine.Events.UnityAction quickCombineAction = () =>
            {
                m_lootFragmentHomepagePan.OnCombine(2);
            };
        Scene.AddButtonAction(m_btnQuickCombine, quickCombineAction, true);

        UnityEngine.Events.UnityAction combineAction = () =>
            {
                m_lootFragmentHomepagePan.OnCombine(1);
            };
        Scene.AddButtonAction(m_btnCombine, combineAction, true);
    }

    /// <summary>
    /// Calls both handlers directly rather than setting Toggle.isOn, so the chosen label turns
    /// black and refreshes while the other returns to the default color.
    /// </summary>
    void ChangeFilter(FilterType filterType)
    {
        OnToggleMissile(filterType == FilterType.Missile);
        OnToggleEngine(filterType == FilterType.Engine);
    }

    /// <summary>
    /// Only the on state changes the filter and refreshes; the off state just restores the label
    /// color.
    /// </summary>
    void OnToggleMissile(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Missile;
            m_strMissile.color = Color.black;
            RefreshData();
        }
        else
        {
            m_strMissile.color = defaultToggleTextColor;
        }
    }

    void OnToggleEngine(bool isOn)
    {
        if (isOn)
        {
            m_currentFilter = FilterType.Engine;
            m_strEngine.color = Color.black;
            RefreshData();
        }
        else
        {
            m_strEngine.color = defaultToggleTextColor;
        }
    }
}
