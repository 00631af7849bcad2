/*
 * Lets the player pick which stat trades a refit may accept and how many refits to run, then hands
 * those choices to the FighterAutoRefiting scene. Create binds the prefab widgets and button
 * handlers. Enter turns every trade toggle off and the potential toggle on, reads the fighter,
 * refit type and count type from the incoming data, and calls RefreshData. RefreshData works out
 * the metal and gold cost per run and the largest run count the player can afford. The plus, minus
 * and max buttons then move m_refitActionTime within that range and redraw the costs through
 * OnRefitActionTimeUpdate, and OnStartAutoRefit checks the choices and passes them on in a
 * dictionary.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using System.Collections.Generic;
using LitJson;

public class FighterAutoRefit : Britero.Scene
{
    private Text    m_txtTitle;

    /// <summary>
    /// Trade toggles are named gained stat first, lost stat second; OnStartAutoRefit packs their
    /// isOn values, in a fixed order, into the refitRule array that FighterAutoRefiting.CheckRule
    /// reads by index.
    /// </summary>
    private Toggle  m_toggleAttackDefence;
    private Toggle  m_toggleAttackHp;
    private Toggle  m_toggleAttackEnergy;
    
    private Toggle  m_toggleDefenceAttack;
    private Toggle  m_toggleDefenceHp;
    private Toggle  m_toggleDefenceEnergy;

    private Toggle  m_toggleHpAttack;
    private Toggle  m_toggleHpDefence;
    private Toggle  m_toggleHpEnergy;

    private Toggle  m_toggleEnergyHp;
    private Toggle  m_toggleEnergyDefence;
    private Toggle  m_toggleEnergyAttack;


    /// <summary>
    /// When on, a fighter with zero PotentialCount cannot start, and the refiting scene stops once
    /// that count reaches zero.
    /// </summary>
    private Toggle  m_togglePotential;
    private Button  m_btnMinus;
    private Image   m_imgMinus;
    private Button  m_btnMinusDouble;
    private Image   m_imgMinus1;
    private Image   m_imgMinus2;
    private Text    m_txtRefitNum;
    private Button  m_btnPlus;
    private Button  m_btnPlusDouble;
    private Button  m_btnMax;
    private Image   m_imgMax;
    private Text    m_txtRefitMetalCount;
    private Button  m_btnStart;
    private Button  m_btnBack;
    private Button  m_btnHelp;
    private GameObject m_strGoldNeeded;
    private Text    m_txtGoldCount;

    private Fighter     m_fighter;
    /// <summary>
    /// Type 1 costs gold per run as well as metal and limits the maximum by coins; any nonzero type
    /// shows the gold row and the advanced title.
    /// </summary>
    private int         m_refitType;
    /// <summary>
    /// Count type 1 means a ten-fold run: 50 metal and 10 gold instead of 5 metal and 1 gold.
    /// </summary>
    private int         m_refitCountType;
    /// <summary>
    /// Number of runs chosen; RefreshData resets it to 1, plus buttons cap it at
    /// m_maxRefitActionTime and minus buttons raise it back to 1.
    /// </summary>
    private int         m_refitActionTime = 1;
    /// <summary>
    /// Metal and coins are read once in RefreshData, and every cost label compares against these
    /// copies.
    /// </summary>
    private int         m_refitMetalNum;
    private long        m_goldNum;
    private int         m_maxRefitActionTime;

    public FighterAutoRefit()
    {
        CacheGroupName  = "fighter";
    }

    public override GameObject Create()
    {
        // Every FindChildObject below looks up a child of this prefab by name, so these names must
        // match the prefab's children.
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_auto_refit");

        m_txtTitle                  = FindChildObject("txt_title").GetComponent<Text>();
        
        m_toggleAttackDefence       = FindChildObject("toggle_attack_defence").GetComponent<Toggle>();
        AddToggleAction(m_toggleAttackDefence, null);
        m_toggleAttackHp            = FindChildObject("toggle_attack_hp").GetComponent<Toggle>();
        AddToggleAction(m_toggleAttackHp, null);
        m_toggleAttackEnergy        = FindChildObject("toggle_attack_energy").GetComponent<Toggle>();
        AddToggleAction(m_toggleAttackEnergy, null);

        m_toggleDefenceAttack       = FindChildObject("toggle_defence_attack").GetComponent<Toggle>();
        AddToggleAction(m_toggleDefenceAttack, null);
        m_toggleDefenceHp           = FindChildObject("toggle_defence_hp").GetComponent<Toggle>();
        AddToggleAction(m_toggleDefenceHp, null);
        m_toggleDefenceEnergy       = FindChildObject("toggle_defence_energy").GetComponent<Toggle>();
        AddToggleAction(m_toggleDefenceEnergy, null);

        m_toggleHpAttack            = FindChildObject("toggle_hp_attack").GetComponent<Toggle>();
        AddToggleAction(m_toggleHpAttack, null);
        m_toggleHpDefence           = FindChildObject("toggle_hp_defence").GetComponent<Toggle>();
        AddToggleAction(m_toggleHpDefence, null);
        m_toggleHpEnergy            = FindChildObject("toggle_hp_energy").GetComponent<Toggle>();
        AddToggleAction(m_toggleHpEnergy, null);

        m_toggleEnergyHp            = FindChildObject("toggle_energy_hp").GetComponent<Toggle>();
        AddToggleAction(m_toggleEnergyHp, null);
        m_toggleEnergyDefence       = FindChildObject("toggle_energy_defence").GetComponent<Toggle>();
        AddToggleAction(m_toggleEnergyDefence, null);
        m_toggleEnergyAttack        = FindChildObject("toggle_energy_attack").GetComponent<Toggle>();
        AddToggleAction(m_toggleEnergyAttack, null);

        m_togglePotential           = FindChildObject("toggle_potential").GetComponent<Toggle>();
        AddToggleAction(m_togglePotential, null);
        m_btnMinus                  = FindChildObject("btn_minus").GetComponent<Button>();
        m_imgMinus                  = FindChildObject("img_minus").GetComponent<Image>();
        m_btnMinusDouble            = FindChildObject("btn_minus_double").GetComponent<Button>();
        m_imgMinus1                 = FindChildObject("img_minus1").GetComponent<Image>();
        m_imgMinus2                 = FindChildObject("img_minus2").GetComponent<Image>();
        m_txtRefitNum               = FindChildObject("txt_refit_num").GetComponent<Text>();
        m_btnPlus                   = FindChildObject("btn_plus").GetComponent<Button>();
        m_btnPlusDouble             = FindChildObject("btn_plus_double").GetComponent<Button>();
        m_btnMax                    = FindChildObject("btn_max").GetComponent<Button>();
        m_imgMax                    = FindChildObject("img_max").GetComponent<Image>();
        m_txtRefitMetalCount        = FindChildObject("txt_refit_metal_count").GetComponent<Text>();

        m_strGoldNeeded             = FindChildObject("str_gold_needed");
        m_txtGoldCount              = FindChildObject("txt_gold_count").GetComponent<Text>();

        m_btnStart                  = FindChildObject("btn_start").GetComponent<Button>();
        m_btnBack                   = FindChildObject("btn_back").GetComponent<Button>();
        m_btnHelp                   = FindChildObject("btn_help").GetComponent<Button>();
        

        AddButtonAction(m_btnPlus, OnBtnPlus, true);
        AddButtonAction(m_btnPlusDouble, OnBtnPlusDouble, true);
        AddButtonAction(m_btnMinus, OnBtnMinus, true);
        AddButtonAction(m_btnMinusDouble, OnBtnMinusDouble, true);
        AddButtonAction(m_btnMax, OnBtnMax, true);
        AddButtonAction(m_btnStart, OnStartAutoRefit, true);
        // Back returns to the previous scene without passing the choices on.
        AddButtonAction(m_btnBack, () => {
            SceneManager.Instance.GoBack();
        }, true);

        // Enter only overwrites these when the matching key is present in its data, so they serve
        // as the values used when a key is missing.
        m_refitType         = 0;
        m_refitCountType    = 0;

        return RootObject;
    }

    override public void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // Moves this scene's root to the end of its siblings so it draws over them.
        RootObject.transform.SetAsLastSibling();
        SceneManager.Instance.AddSharedScene("TopBlackBg", null, null);
        SceneManager.Instance.AddSharedScene("LoginBg", null, null);
        SceneManager.Instance.AddSharedScene("TopInfoBar", null, null);

        // The trade choices are cleared on every entry, so the player must pick at least one
        // again; the potential requirement defaults on.
        m_toggleAttackDefence.isOn      = false;
        m_toggleAttackHp.isOn           = false;
        m_toggleAttackEnergy.isOn       = false;
        m_toggleDefenceAttack.isOn      = false;
        m_toggleDefenceHp.isOn          = false;
        m_toggleDefenceEnergy.isOn      = false;
        m_toggleHpAttack.isOn           = false;
        m_toggleHpDefence.isOn          = false;
        m_toggleHpEnergy.isOn           = false;
        m_toggleEnergyHp.isOn           = false;
        m_toggleEnergyDefence.isOn      = false;
        m_toggleEnergyAttack.isOn       = false;
        m_togglePotential.isOn          = true;

        // Each key is read only when present; the casts throw InvalidCastException if a key holds
        // a value of another type.
        if( data != null )
        {
            if( data.ContainsKey("fighter") )
            {
                m_fighter = (Fighter)data["fighter"];
            }
            if( data.ContainsKey("refitType") )
            {
                m_refitType = (int)data["refitType"];
            }
            if( data.ContainsKey("refitCountType") )
            {
                m_refitCountType = (int)data["refitCountType"];
            }
        }
        
        // RefreshData returns early without a fighter, leaving the labels as they were.
        RefreshData();
    }

    override public void Exit()
    {
        // Only plays the "out" animator trigger; no fields are reset here, so they keep their
        // values until the next Enter.
        m_anim.SetTrigger("out");
    }

    private void RefreshData()
    {
        if( m_fighter == null )
        {
            return;
        }

        // These are copies taken now; later changes to the player's metal or coins are not seen
        // until the next RefreshData.
        m_refitMetalNum     = GameData.Instance.CurrentPlayerData.mPlayerItems.RefitMetalNum;
        m_goldNum           = GameData.Instance.CurrentPlayerData.mPlayerInfo.coins;
        
        // The gold cost row is shown for any nonzero refit type.
        m_strGoldNeeded.SetActive( m_refitType != 0 );
        m_txtGoldCount.gameObject.SetActive( m_refitType != 0 );
        
        // Picks one of four localized names: advanced when m_refitType is nonzero, ten-fold when
        // m_refitCountType is nonzero.
        string refitType    = string.Empty;
        if( m_refitType == 0 )
        {
            if( m_refitCountType == 0 )
            {
                refitType = TextData.Instance["normal_refit"];
            }
            else
            {
                refitType = TextData.Instance["normal_refit_10"];
            }
        }
        else
        {
            if( m_refitCountType == 0 )
            {
                refitType = TextData.Instance["advance_refit"];
            }
            else
            {
                refitType = TextData.Instance["advance_refit_10"];
            }
        }
        
        m_txtTitle.text     = string.Format(TextData.Instance["pls_choose_refit_rule"], refitType);
        m_txtRefitNum.text  = "1";
        
        // Metal per run is 5, or 50 only when m_refitCountType is exactly 1.
        int needMetalCount  = 5;
        if( m_refitCountType == 1 )
        {
            needMetalCount *= 10;
        }
        
        m_txtRefitMetalCount.text   = needMetalCount + "/" + m_refitMetalNum;
        // Integer division floors the affordable runs: 23 metal at 5 per run gives 4, and 49 metal
        // at 50 per run gives 0.
        m_maxRefitActionTime        = m_refitMetalNum / needMetalCount;

        // Gold can only lower the maximum. Example: ten-fold runs with 120 metal and 35 coins give
        // metal 120/50 = 2 and gold 35/10 = 3, so the maximum is 2. The floor of 1 applies only in
        // this branch: with 5 coins, 5/10 = 0 is raised to 1.
        if( m_refitType == 1 )
        {
            int needGoldCount   = 1;
            if( m_refitCountType == 1 )
            {
                needGoldCount = 10;
            }
            
            // The division is done on the long coin count before the result is narrowed to int.
            int goldCanDo   = (int)(m_goldNum / needGoldCount);
            if( goldCanDo < m_maxRefitActionTime )
            {
                m_maxRefitActionTime = goldCanDo;
            }
            
            if( m_maxRefitActionTime < 1 )
            {
                m_maxRefitActionTime = 1;
            }
        }

        // Each refresh restarts the selection at one run and redraws the totals.
        m_refitActionTime   = 1;
        OnRefitActionTimeUpdate();
    }

    private void OnBtnPlus()
    {
        // Steps up by one, then clamps to the maximum.
        m_refitActionTime++;
        
        if( m_refitActionTime > m_maxRefitActionTime )
        {
            m_refitActionTime = m_maxRefitActionTime;
        }
        
        OnRefitActionTimeUpdate();
    }

    private void OnBtnPlusDouble()
    {
        // Example: at 7 with a maximum of 12, adding 10 gives 17, which is clamped to 12.
        m_refitActionTime += 10;
        
        if( m_refitActionTime > m_maxRefitActionTime )
        {
            m_refitActionTime = m_maxRefitActionTime;
        }
        
        OnRefitActionTimeUpdate();
    }

    private void OnBtnMinus()
    {
        // Steps down by one but never below 1.
        m_refitActionTime--;
        
        if( m_refitActionTime < 1 )
        {
            m_refitActionTime = 1;
        }
        
        OnRefitActionTimeUpdate();
    }

    private void OnBtnMinusDouble()
    {
        // Example: at 4, subtracting 10 gives -6, which is raised to 1.
        m_refitActionTime -= 10;
        
        if( m_refitActionTime < 1 )
        {
            m_refitActionTime = 1;
        }
        
        OnRefitActionTimeUpdate();
    }

    private void OnBtnMax()
    {
        m_refitActionTime = m_maxRefitActionTime;
        OnRefitActionTimeUpdate();
    }

    /// <summary>
    /// Redraws the run count and the total cost for that many runs, using the same per-run amounts
    /// as RefreshData.
    /// </summary>
    private void OnRefitActionTimeUpdate()
    {
        m_txtRefitNum.text  = string.Empty + m_refitActionTime;

        int needMetalCount  = 5;
        if( m_refitCountType == 1 )
        {
            needMetalCount *= 10;
        }
        
        // Example: ten-fold runs, 3 runs chosen, 200 metal held shows "150 / 200".
        m_txtRefitMetalCount.text   = (needMetalCount * m_refitActionTime) + " / " + m_refitMetalNum;
        
        if( m_refitType == 1 )
        {
            int needGoldCount   = 1;
            if( m_refitCountType == 1 )
            {
                needGoldCount = 10;
            }
            
            // The gold label is rewritten only for type 1; for other types it keeps its earlier
            // text.
            m_txtGoldCount.text     = (needGoldCount * m_refitActionTime) + " / " + m_goldNum;
        }
    }

    private void OnStartAutoRefit()
    {
        // At least one trade must be chosen, otherwise an error box is shown and nothing starts.
        if( !m_toggleAttackDefence.isOn &&
            !m_toggleAttackHp.isOn &&
            !m_toggleAttackEnergy.isOn &&
            !m_toggleDefenceHp.isOn &&
            !m_toggleDefenceAttack.isOn &&
            !m_toggleDefenceEnergy.isOn &&
            !m_toggleHpAttack.isOn &&
            !m_toggleHpDefence.isOn &&
            !m_toggleHpEnergy.isOn &&
            !m_toggleEnergyHp.isOn &&
            !m_toggleEnergyDefence.isOn &&
            !m_toggleEnergyAttack.isOn
        )
        {
            UIUtils.ShowMessageBox(TextData.Instance["error_choose_refit_rule"], "OK", null);
            return;
        }
        
        // m_fighter is dereferenced here, so Enter must have received a fighter.
        if( m_togglePotential.isOn && m_fighter.PotentialCount == 0 )
        {
            UIUtils.ShowMessageBox(TextData.Instance["error_fighter_no_refit_point"], "OK", null);
            return;
        }
        
        // These keys are exactly the ones FighterAutoRefiting.Enter reads.
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["fighter"]         = m_fighter;
        data["refitType"]       = m_refitType;
        data["refitCountType"]  = m_refitCountType;
        data["refitTime"]       = m_refitActionTime;
        // Order matters: entry i must match the stat pair that CheckRule tests with
        // m_refitRule[i]. The energy group is listed attack, defence, hp so that it lines up with
        // indices 9 to 11.
        data["refitRule"]       = new bool[]{
            m_toggleAttackDefence.isOn,
            m_toggleAttackHp.isOn,
            m_toggleAttackEnergy.isOn,
            m_toggleDefenceAttack.isOn,
            m_toggleDefenceHp.isOn,
            m_toggleDefenceEnergy.isOn,
            m_toggleHpAttack.isOn,
            m_toggleHpDefence.isOn,
            m_toggleHpEnergy.isOn,
            m_toggleEnergyAttack.isOn,
            m_toggleEnergyDefence.isOn,
            m_toggleEnergyHp.isOn
        };
        data["needPotential"]   = m_togglePotential.isOn;

        // This scene is popped before changing to the refiting scene with the collected data.
        SceneManager.Instance.PopScene(false);
        SceneManager.Instance.ChangeToScene( "FighterAutoRefiting", null, data );
    }
}
