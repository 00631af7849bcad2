/*
 * Runs the refits chosen in FighterAutoRefit one after another, shows each result, and keeps or
 * drops it by the chosen stat-trade rules. Enter copies the settings, clears the counters and
 * calls SetState(State_Refiting), which starts RefitFighter. RefitFighter sends a preview request;
 * on success it updates player data, computes the per-stat differences and, if CheckRule accepts
 * them, sends a confirm request. Every path, failure included, ends in SetState(State_WaitStop),
 * which either finishes through EndAutoRefit or waits 1.5 seconds and refits again. The stop
 * button shares m_state and m_isStopPressed with this loop, so a stop takes effect at once or when
 * the current request settles.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using System.Collections.Generic;
using LitJson;

public class FighterAutoRefiting : Britero.Scene
{
    /// <summary>
    /// While a request is outstanding the state is State_Refiting; between runs it is
    /// State_WaitStop, the only state in which the stop button ends the loop at once.
    /// </summary>
    private enum AutoRefitState
    {
        State_Refiting  = 0,
        State_WaitStop  = 1
    }
    
    private Text    m_txtAttackDiff;
    private Text    m_txtAttack;
    private Text    m_txtEnergyDiff;
    private Text    m_txtEnergy;
    private Text    m_txtDefenceDiff;
    private Text    m_txtDefence;
    private Text    m_txtHpDiff;
    private Text    m_txtHp;
    private Text    m_txtPlus;
    private Text    m_txtMinus;
    private Image   m_imgYesNoBg;
    private Text    m_txtYesNo;
    private Text    m_txtRefitNum;
    private Image   m_imgFighter;
    private Button  m_btnStop;
    private Button  m_btnBack;
    private Button  m_btnHelp;

    private AutoRefitState  m_state;
    private Fighter         m_fighter;
    private int             m_refitType;
    private int             m_refitCountType;
    /// <summary>
    /// Number of runs requested; the loop ends when m_refitDoTime reaches it.
    /// </summary>
    private int             m_refitTime;
    /// <summary>
    /// Twelve flags indexed as in CheckRule, built by FighterAutoRefit.
    /// </summary>
    private bool[]          m_refitRule;
    private bool            m_needPotential;
    /// <summary>
    /// Counts runs whose preview succeeded; failed requests do not add to it.
    /// </summary>
    private int             m_refitDoTime;

    /// <summary>
    /// Preview value minus basic value for each stat, taken from the latest preview and zeroed in
    /// RefreshData.
    /// </summary>
    private int             m_attackDiff;
    private int             m_defenceDiff;
    private int             m_hpDiff;
    private int             m_energyDiff;

    /// <summary>
    /// Read when the state changes to State_WaitStop and inside the delayed callback.
    /// </summary>
    private bool            m_isStopPressed;

    public FighterAutoRefiting() 
    {
        CacheGroupName = "fighter";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_auto_refit_2");

        m_txtAttackDiff     = FindChildObject("txt_attack_diff").GetComponent<Text>();
        m_txtAttack         = FindChildObject("txt_attack").GetComponent<Text>();
        m_txtEnergyDiff     = FindChildObject("txt_energy_diff").GetComponent<Text>();
        m_txtEnergy         = FindChildObject("txt_energy").GetComponent<Text>();
        m_txtDefenceDiff    = FindChildObject("txt_defence_diff").GetComponent<Text>();
        m_txtDefence        = FindChildObject("txt_defence").GetComponent<Text>();
        m_txtHpDiff         = FindChildObject("txt_hp_diff").GetComponent<Text>();
        m_txtHp             = FindChildObject("txt_hp").GetComponent<Text>();

        m_txtPlus           = FindChildObject("txt_plus").GetComponent<Text>();
        m_txtMinus          = FindChildObject("txt_minus").GetComponent<Text>();
        m_imgYesNoBg        = FindChildObject("img_yes_no_bg").GetComponent<Image>();
        m_txtYesNo          = FindChildObject("txt_yes_no").GetComponent<Text>();

        m_txtRefitNum       = FindChildObject("txt_refit_num").GetComponent<Text>();
        m_imgFighter        = FindChildObject("img_fighter").GetComponent<Image>();

        m_btnStop           = FindChildObject("btn_stop").GetComponent<Button>();
        m_btnBack           = FindChildObject("btn_back").GetComponent<Button>();
        m_btnHelp           = FindChildObject("btn_help").GetComponent<Button>();
        
        AddButtonAction(m_btnStop, OnStopAutoRefit, true);
        AddButtonAction(m_btnBack, () => {
            SceneManager.Instance.GoBack();
        }, true);

        // Only the type fields get defaults here; the other settings rely on Enter's data.
        m_refitType         = 0;
        m_refitCountType    = 0;

        return RootObject;
    }

    override public void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        RootObject.transform.SetAsLastSibling();
        SceneManager.Instance.AddSharedScene("TopBlackBg", null, null);
        SceneManager.Instance.AddSharedScene("LoginBg", null, null);
        SceneManager.Instance.AddSharedScene("TopInfoBar", null, null);

        // Each key is copied only when present; a missing key leaves that field at its previous
        // value.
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
            if( data.ContainsKey("refitTime") )
            {
                m_refitTime = (int)data["refitTime"];
            }
            if( data.ContainsKey("refitRule") )
            {
                m_refitRule = (bool[])data["refitRule"];
            }
            if( data.ContainsKey("needPotential") )
            {
                m_needPotential = (bool)data["needPotential"];
            }
        }
        
        // RefreshData runs before SetState, so the screen shows the current stats with no diffs
        // before the first request goes out.
        m_isStopPressed = false;
        m_refitDoTime   = 0;
        RefreshData();

        SetState(AutoRefitState.State_Refiting);
    }
    
    override public void Exit()
    {
        m_anim.SetTrigger("out");
    }

    private void RefreshData()
    {
        if( m_fighter == null )
        {
            return;
        }

        m_imgFighter.sprite     = UIUtils.GetFighterIconSprite(m_fighter.FighterKey);
        m_txtYesNo.gameObject.SetActive(false);

        // With all diffs at zero, RefreshValues hides every diff label and both captions until the
        // first preview.
        m_attackDiff    = 0;
        m_defenceDiff   = 0;
        m_hpDiff        = 0;
        m_energyDiff    = 0;
        
        RefreshValues();
    }

    /// <summary>
    /// Example: 5 shows "+5" in the gain color, -3 shows "-3" (the int supplies the sign) in the
    /// loss color, and 0 hides the label.
    /// </summary>
    private void SetDiffData( Text text, int diffValue )
    {
        text.text   = (diffValue > 0 ? "+" : string.Empty) + diffValue;
        if( diffValue >= 0 )
        {
            text.color  = new Color(170f / 255f, 250f / 255f, 165f / 255f);
        }
        else
        {
            text.color  = new Color(252f / 255f, 91f / 255f, 127f / 255f);
        }
        
        text.gameObject.SetActive( diffValue != 0 );
    }

    /// <summary>
    /// Only the first stat with a gain, checked in the order attack, defence, hp, energy, gets the
    /// plus caption; the first stat with a loss gets the minus caption. A caption is hidden when no
    /// stat qualifies.
    /// </summary>
    private void SetPlusMinusText()
    {
        m_txtPlus.gameObject.SetActive(true);
        if( m_attackDiff > 0 )
        {
            m_txtPlus.text = TextData.Instance["attack_plus"];
        }
        else if( m_defenceDiff > 0 )
        {
            m_txtPlus.text = TextData.Instance["defence_plus"];
        }
        else if( m_hpDiff > 0 )
        {
            m_txtPlus.text = TextData.Instance["hp_plus"];
        }
        else if( m_energyDiff > 0 )
        {
            m_txtPlus.text = TextData.Instance["energy_plus"];
        }
        else
        {
            m_txtPlus.gameObject.SetActive(false);
        }

        m_txtMinus.gameObject.SetActive(true);
        if( m_attackDiff < 0 )
        {
            m_txtMinus.text = TextData.Instance["attack_minus"];
        }
        else if( m_defenceDiff < 0 )
        {
            m_txtMinus.text = TextData.Instance["defence_minus"];
        }
        else if( m_hpDiff < 0 )
        {
            m_txtMinus.text = TextData.Instance["hp_minus"];
        }
        else if( m_energyDiff < 0 )
        {
            m_txtMinus.text = TextData.Instance["energy_minus"];
        }
        else
        {
            m_txtMinus.gameObject.SetActive(false);
        }
    }

    private void RefreshValues()
    {
        // Shows the fighter's current values beside the diffs; the count label reads done over
        // requested, e.g. "3 / 10".
        m_txtAttack.text    = string.Empty + m_fighter.Attack;
        m_txtDefence.text   = string.Empty + m_fighter.Defence;
        m_txtHp.text        = string.Empty + m_fighter.Hp;
        m_txtEnergy.text    = string.Empty + m_fighter.Energy;
        
        SetDiffData(m_txtAttackDiff, m_attackDiff);
        SetDiffData(m_txtDefenceDiff, m_defenceDiff);
        SetDiffData(m_txtHpDiff, m_hpDiff);
        SetDiffData(m_txtEnergyDiff, m_energyDiff);

        SetPlusMinusText();
        
        m_txtRefitNum.text  = m_refitDoTime + " / " + m_refitTime;
    }

    private void ComputeDiff()
    {
        // Runs in the preview success handler right after UpdateAll. Example: basic attack 100 and
        // preview attack 108 give +8.
        m_attackDiff    = m_fighter.PreviewAttack - m_fighter.BasicAttack;
        m_defenceDiff   = m_fighter.PreviewDefence - m_fighter.BasicDefence;
        m_hpDiff        = m_fighter.PreviewHp - m_fighter.BasicHp;
        m_energyDiff    = m_fighter.PreviewEnergy - m_fighter.BasicEnergy;
    }

    private void SetState( AutoRefitState state )
    {
        m_state = state;
        if( m_state == AutoRefitState.State_Refiting )
        {
            RefitFighter();
        }
        else
        {
            // A stop pressed during a request takes effect as soon as that request settles.
            if( m_isStopPressed )
            {
                EndAutoRefit();
            }
            else if( m_needPotential && m_fighter.PotentialCount <= 0 )
            {   
                // When the potential requirement is on, the loop also ends once the fighter has no
                // potential left.
                EndAutoRefit();
            }
            else
            {
                // Otherwise the loop waits 1.5 seconds, then ends if every requested run is done
                // or refits again. If stop is pressed during the wait, OnStopAutoRefit calls
                // EndAutoRefit because the state is State_WaitStop, so this callback does nothing.
                // Example: with 3 runs requested, the third preview raises m_refitDoTime to 3, and
                // the loop ends after that wait.
                DelayCallFunc(1.5f, () => {
                    if( !m_isStopPressed && m_refitDoTime == m_refitTime )
                    {
                        EndAutoRefit();
                    }
                    else if( !m_isStopPressed )
                    {
                        SetState(AutoRefitState.State_Refiting);
                    }
                });
            }
        }
    }

    private void EndAutoRefit()
    {
        // Shows a summary with the number of runs done. Only after OK does it pop this scene and
        // return to FighterRefit with the same fighter.
        UIUtils.ShowMessageBox( "自动改装结束，共改装" + m_refitDoTime + "次。", "OK", ()=> {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["fighter"] = m_fighter;
            SceneManager.Instance.PopScene(false);
            SceneManager.Instance.BackToScene( "FighterRefit", null, data );
        });
    }

    /// <summary>
    /// Returns true if any enabled rule pairs a strictly positive diff with a strictly negative
    /// one; a zero diff satisfies neither side. Example: attack +4 and hp -2 match index 1, so the
    /// preview is kept if m_refitRule[1] is on. A flag is read only when its diff conditions hold,
    /// and m_refitRule then needs twelve entries.
    /// </summary>
    private bool CheckRule()
    {
        if( m_attackDiff > 0 && m_defenceDiff < 0 && m_refitRule[0] )
        {
            return true;
        }
        if( m_attackDiff > 0 && m_hpDiff < 0 && m_refitRule[1] )
        {
            return true;
        }
        if( m_attackDiff > 0 && m_energyDiff < 0 && m_refitRule[2] )
        {
            return true;
        }
        if( m_defenceDiff > 0 && m_attackDiff < 0 && m_refitRule[3] )
        {
            return true;
        }
        if( m_defenceDiff > 0 && m_hpDiff < 0 && m_refitRule[4] )
        {
            return true;
        }
        if( m_defenceDiff > 0 && m_energyDiff < 0 && m_refitRule[5] )
        {
            return true;
        }
        if( m_hpDiff > 0 && m_attackDiff < 0 && m_refitRule[6] )
        {
            return true;
        }
        if( m_hpDiff > 0 && m_defenceDiff < 0 && m_refitRule[7] )
        {
            return true;
        }
        if( m_hpDiff > 0 && m_energyDiff < 0 && m_refitRule[8] )
        {
            return true;
        }
        if( m_energyDiff > 0 && m_attackDiff < 0 && m_refitRule[9] )
        {
            return true;
        }
        if( m_energyDiff > 0 && m_defenceDiff < 0 && m_refitRule[10] )
        {
            return true;
        }
        if( m_energyDiff > 0 && m_hpDiff < 0 && m_refitRule[11] )
        {
            return true;
        }
        
        return false;
    }

    private void OnFail(int errorCode)
    {
        // On failure m_refitDoTime is not increased, so after the delay the run is tried again
        // unless stop or the potential check ends the loop.
        SetState(AutoRefitState.State_WaitStop);
    }
    
    private void RefitFighter()
    {
        HttpManager.SuccessHandler onSuccess = delegate(JsonData data) {
            if( m_refitType == 1 )
            {
                // Type 1 runs are passed to TalkingGameManager.OnPurchase with 1 for a single run
                // and 10 for a ten-fold run.
                TalkingGameManager.OnPurchase("refit", 1, m_refitCountType == 0 ? 1 : 10);
            }
            GameData.Instance.CurrentPlayerData.UpdateAll(data);
            ComputeDiff();
            // The run counts as soon as the preview succeeds, whether it is later kept or given
            // up.
            m_refitDoTime++;
            
            m_txtYesNo.gameObject.SetActive(true);
            // An accepted preview is confirmed, and the screen refreshes only after the confirm
            // succeeds; a rejected one is shown as given up and never confirmed.
            if( CheckRule() )
            {
                ConfirmRefitFighter();
            }
            else
            {
                m_txtYesNo.text = TextData.Instance["giveup"];
                RefreshValues();
                SetState(AutoRefitState.State_WaitStop);
            }
        };
        
        // Control resumes in onSuccess or OnFail once the server replies.
        HttpClient.RefitFighterPreview(m_fighter.Id, m_refitType, m_refitCountType, onSuccess, OnFail);
    }

    private void ConfirmRefitFighter()
    {
        // After a confirm, player data is updated again and the result is shown as accepted before
        // the wait.
        HttpManager.SuccessHandler onSuccess = delegate(JsonData data) {
            GameData.Instance.CurrentPlayerData.UpdateAll(data);
            m_txtYesNo.text = TextData.Instance["accept"];
            RefreshValues();
            SetState(AutoRefitState.State_WaitStop);
        };
        
        HttpClient.RefitFighterConfirm(m_fighter.Id, onSuccess, OnFail);
    }

    private void OnStopAutoRefit()
    {
        // During a request only the flag is set, and SetState ends the loop once the request
        // settles; in the wait state the loop ends at once.
        m_isStopPressed = true;
        if( m_state == AutoRefitState.State_WaitStop )
        {
            EndAutoRefit();
        }
    }
}
