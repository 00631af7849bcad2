/*
 * A global popup bar showing the local player's cash, coins and two energy values, labelled thew
 * and energy. Each value has a countdown to its next point and to full. The constructor publishes
 * itself through the static Instance. Create builds the prefab on the popup canvas and hands the
 * bar to its TopInfoBarUpdater, which calls UpdateTimeThew and UpdateTimeEnergy every frame. Those
 * methods compute the remaining times and raise the player's value locally when a point is due.
 * Tapping a panel toggles its countdown panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using UnityEngine.UI;

public class TopInfoBar : Scene
{
    private Text m_txtCash;
    private Text m_txtGold;
    private Text m_txtThew;
    private Text m_txtEnergy;
    private GameObject m_panTimeThew;
    private GameObject m_panTimeEnergy;
    private Text m_txtTime1Thew;
    private Text m_txtTimeAllThew;
    private Text m_txtTime1Energy;
    private Text m_txtTimeAllEnergy;
    private bool m_isShowThewUpdate;
    private bool m_isShowEnergyUpdate;
    private TopInfoBarUpdater m_updater; 

    /// <summary>
    /// Assigned in the constructor, so it refers to the most recently constructed bar.
    /// </summary>
    public static TopInfoBar Instance { get; private set; }

    public TopInfoBar()
        : base()
    {
        CacheGroupName = "global";        
        Instance = this;
    }

    public override GameObject Create()
    {
        // Built on PopupCanvasObject rather than CanvasObject, unlike the login scenes.
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Shared/topInfoBar");        
        m_updater = RootObject.GetComponent<TopInfoBarUpdater>();
        // The updater does nothing until InfoBar is set. Both enable flags are switched on here
        // and never switched off in this class.
        m_updater.InfoBar = this;
        m_updater.EnableUpdateThew = true;
        m_updater.EnableUpdateEnergy = true;

        m_txtCash = FindChildObject("txt_cash").GetComponent<Text>();
        m_txtGold = FindChildObject("txt_gold").GetComponent<Text>();
        m_txtThew = FindChildObject("txt_thew").GetComponent<Text>();
        m_txtEnergy = FindChildObject("txt_energy").GetComponent<Text>();
        m_txtTime1Thew = FindChildObject("txt_time_1_thew").GetComponent<Text>();
        m_txtTimeAllThew = FindChildObject("txt_time_all_thew").GetComponent<Text>();
        m_txtTime1Energy = FindChildObject("txt_time_1_energy").GetComponent<Text>();
        m_txtTimeAllEnergy = FindChildObject("txt_time_all_energy").GetComponent<Text>();
        m_panTimeThew = FindChildObject("pan_time_thew");
        m_panTimeEnergy = FindChildObject("pan_time_energy");

        // The flags start false, so the first tap activates the panel whatever its state in the
        // prefab.
        AddButtonAction("pan_thew", () =>
        {
            m_isShowThewUpdate = !m_isShowThewUpdate;
            m_panTimeThew.SetActive(m_isShowThewUpdate);
        }, true);
        AddButtonAction("pan_energy", () =>
        {
            m_isShowEnergyUpdate = !m_isShowEnergyUpdate;
            m_panTimeEnergy.SetActive(m_isShowEnergyUpdate);
        }, true);

        RefreshData();
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        // Moving the bar to the last sibling makes it draw above the other children of its canvas.
        RootObject.transform.SetAsLastSibling();
    }

    public override void Exit()
    {
        Hide();
    }

    public void RefreshData()
    {
        // While mPlayerInfo is null nothing is written, and the texts keep their prefab values.
        PlayerInfo pinfo = GameData.Instance.MyPlayerData.mPlayerInfo;
        if (pinfo != null)
        {
            m_txtCash.text = "" + pinfo.cash;
            m_txtGold.text = "" + pinfo.coins;
            m_txtThew.text = string.Format("{0} / {1}", pinfo.pveEnergy, pinfo.maxPveEnergy);
            m_txtEnergy.text = string.Format("{0} / {1}", pinfo.pvpEnergy, pinfo.maxPvpEnergy);
        }
    }    

    public void UpdateTimeThew()
    {
        // The restore interval per point, multiplied by 1000 to match the units of Watch's times.
        long thewUpdateTime = (long)DataMgr.Instance.GameServerConfig["energy_restore_time"] * 1000;
        long timeAll = 0;
        long time1 = 0;

        Watch watch = Watch.Instance;
        PlayerInfo pinfo = GameData.Instance.MyPlayerData.mPlayerInfo;
        // Before the full time, timeAll is the time until full. Every point after the next one
        // takes a full interval, so the rest is the time to the next point. Example: max 10,
        // current 7, interval 300000 and 700000 remaining give time1 = 700000 - 2 * 300000 =
        // 100000.
        if (watch.TimeStamp <= pinfo.pveEnergyFullTime)
        {
            timeAll = watch.GetRemainingTime(pinfo.pveEnergyFullTime);
            int curThew = pinfo.pveEnergy;
            int maxThew = pinfo.maxPveEnergy;
            time1 = timeAll - (maxThew - curThew - 1) * thewUpdateTime;
            // When the next point is due, the local value is raised by one and shown at once. The
            // next frame recomputes time1 from the new value.
            if (time1 <= 0)
            {
                time1 = 0;
                pinfo.pveEnergy = curThew + 1;
                RefreshData();
            }
        }
        
        // After the full time has passed, the value is forced to its maximum. Both countdowns then
        // stay 0 and display as zero.
        if (watch.TimeStamp > pinfo.pveEnergyFullTime && pinfo.pveEnergy < pinfo.maxPveEnergy)
        {
            pinfo.pveEnergy = pinfo.maxPveEnergy;
            RefreshData();
        }
        m_txtTime1Thew.text = watch.GetFormattedTime(time1);
        m_txtTimeAllThew.text = watch.GetFormattedTime(timeAll);
    }

    public void UpdateTimeEnergy()
    {
        // The same computation as UpdateTimeThew, applied to the pvp value with
        // "stamina_restore_time".
        long energyUpdateTime = (long)DataMgr.Instance.GameServerConfig["stamina_restore_time"] * 1000;
        long timeAll = 0;
        long time1 = 0;

        Watch watch = Watch.Instance;
        PlayerInfo pinfo = GameData.Instance.MyPlayerData.mPlayerInfo;
        if (watch.TimeStamp <= pinfo.pvpEnergyFullTime)
        {
            timeAll = watch.GetRemainingTime(pinfo.pvpEnergyFullTime);
            int curEnergy = pinfo.pvpEnergy;
            int maxEnergy = pinfo.maxPvpEnergy;
            time1 = timeAll - (maxEnergy - curEnergy - 1) * energyUpdateTime;
            if (time1 <= 0)
            {
                time1 = 0;
                pinfo.pvpEnergy = curEnergy + 1;
                RefreshData();
            }
        }

        if (watch.TimeStamp > pinfo.pvpEnergyFullTime && pinfo.pvpEnergy < pinfo.maxPvpEnergy)
        {
            pinfo.pvpEnergy = pinfo.maxPvpEnergy;
            RefreshData();
        }

        m_txtTime1Energy.text = watch.GetFormattedTime(time1);
        m_txtTimeAllEnergy.text = watch.GetFormattedTime(timeAll);
    }
}
