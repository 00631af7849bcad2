/*
 * Arena screen with two tabs: a ranking pane with challenge and lineup buttons, and an exchange
 * shop pane with an exchange button. Each toggle calls its handler with its on state. Turning a
 * tab on hides both panes and all three action buttons, creates its pane on first use, refreshes
 * it, shows it and points its action buttons at that pane's methods. Turning a tab off only
 * restores its label colour. Entering the scene adds three shared scenes and opens the arena tab;
 * Exit plays the "out" animation, and DidOut then hides the scene and unloads both panes' lists.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;

public class ArenaBaseScene : Scene
{
    private Toggle m_toggleArena;
    private Toggle m_toggleExchange;
    private Text m_strArena;
    private Text m_strExchange;
    private GameObject m_panContent;
    private Button m_btnBack;
    private Button m_btnChallenge;
    private Button m_btnCheck;
    private Button m_btnExchange;

    /// <summary>
    /// Label colour of a tab that is not selected; the selected tab's label is black.
    /// </summary>
    private static readonly Color defaultToggleTextColor = new Color(1, 0.97647058823529412f, 0.7294118f);

    private enum FilterType
    {
        ARENA,
        EXCHANGE
    }

    private FilterType m_currentFilter;

    private ArenaRankingPan m_arenaRankingPan;

    private ArenaAcceptAwardPan m_arenaAcceptAwardPan;

    public ArenaBaseScene()
    {
        CacheGroupName = "arena";
    }
    
    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Arena/arena_base");

        m_toggleArena = FindChildObject("toggle_arena").GetComponent<Toggle>();
        m_toggleExchange = FindChildObject("toggle_exchange").GetComponent<Toggle>();
        m_strArena = FindChildObject("str_arena").GetComponent<Text>();
        // This label is looked up under the exchange toggle rather than from the scene root.
        m_strExchange = FindChildObject(m_toggleExchange.gameObject, "str_exchange").GetComponent<Text>();
        m_panContent = FindChildObject("pan_content");
        m_btnBack = FindChildObject("btn_back").GetComponent<Button>();
        m_btnChallenge = FindChildObject("btn_challenge").GetComponent<Button>();
        m_btnCheck = FindChildObject("btn_check").GetComponent<Button>();
        m_btnExchange = FindChildObject("btn_exchange").GetComponent<Button>();
        
        AddToggleAction(m_toggleArena, OnArena);
        AddToggleAction(m_toggleExchange, OnAcceptAward);
        AddButtonAction(m_btnBack, delegate ()
        {
            SceneManager.Instance.GoBack();
        });
        AddButtonAction("btn_help", delegate()
        {
            UIUtils.ShowHelp("help_arena");
        });

        return RootObject;
    }
	
    public override void Enter(string option, System.Collections.Generic.Dictionary<string, System.Object> data)
    {
        base.Enter(option, data);

        SceneManager.Instance.AddSharedScene("ArenaBg");
        SceneManager.Instance.AddSharedScene("LoginBg");
		SceneManager.Instance.AddSharedScene("TopInfoBar");
		
        // Each entry starts on the arena tab.
        ChangeFilter(FilterType.ARENA);
    }

    public override void Exit()
    {
        // The scene is hidden only later, in DidOut.
        m_anim.SetTrigger("out");
    }

    public override void DidOut()
    {
        Hide();
        // Either pane may still be null if its tab was never opened.
        if(m_arenaRankingPan != null)
        {
            m_arenaRankingPan.UnloadList();
        }
        if(m_arenaAcceptAwardPan != null)
        {
            m_arenaAcceptAwardPan.UnloadList();
        }
    }

    private void ChangeFilter(FilterType filterType)
    {
        // Calls both handlers, so the chosen tab is set up and the other tab's label colour is
        // reset.
        OnArena(filterType == FilterType.ARENA);
        OnAcceptAward(filterType == FilterType.EXCHANGE);
    }	

    private void HideAll()
    {
        m_btnChallenge.gameObject.SetActive(false);
        m_btnCheck.gameObject.SetActive(false);
        m_btnExchange.gameObject.SetActive(false);
        if(m_arenaRankingPan != null)
        {
            m_arenaRankingPan.SetActive(false);
        }
        if(m_arenaAcceptAwardPan != null)
        {
            m_arenaAcceptAwardPan.SetActive(false);
        }
    }

    private void OnArena(bool isOn)
    {
        if(isOn)
        {
            m_currentFilter = FilterType.ARENA;
            m_strArena.color = Color.black;
            // Sets the toggle on so it matches when this runs from ChangeFilter instead of from a
            // click.
            m_toggleArena.isOn = isOn;

            HideAll();
            m_btnChallenge.gameObject.SetActive(true);
            m_btnCheck.gameObject.SetActive(true);

            // The pane is built once and reused on later tab switches; only its data is refreshed
            // each time.
            if(m_arenaRankingPan == null)
            {
                m_arenaRankingPan = new ArenaRankingPan();
                m_arenaRankingPan.Create(this, RootObject);
            }
            m_arenaRankingPan.RefreshData();
            m_arenaRankingPan.SetActive(true);
            // The buttons are bound again each time this tab opens, so they act on the ranking
            // pane.
            AddButtonAction(m_btnChallenge, m_arenaRankingPan.OnFight);
            AddButtonAction(m_btnCheck, m_arenaRankingPan.OnLineupInformation);
        }
        else
        {
            m_strArena.color = defaultToggleTextColor;
        }
    }

    private void OnAcceptAward(bool isOn)
    {
        if(isOn)
        {
            m_currentFilter = FilterType.EXCHANGE;
            m_strExchange.color = Color.black;
            m_toggleExchange.isOn = isOn;
            
            HideAll();
            m_btnExchange.gameObject.SetActive(true);
            if(m_arenaAcceptAwardPan == null)
            {
                m_arenaAcceptAwardPan = new ArenaAcceptAwardPan();
                m_arenaAcceptAwardPan.Create(this, RootObject);
            }
            m_arenaAcceptAwardPan.RefreshData();
            m_arenaAcceptAwardPan.SetActive(true);
            // The exchange button calls the shop pane's purchase, which works on that pane's
            // selected row.
            AddButtonAction(m_btnExchange, m_arenaAcceptAwardPan.OnAcceptAward);
        }
        else
        {
            m_strExchange.color = defaultToggleTextColor;
        }
    }
}
