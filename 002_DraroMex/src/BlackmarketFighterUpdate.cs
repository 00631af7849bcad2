/*
 * Refreshes the black-market search timers and prices every frame for three tiers, held in rows 0,
 * 1 and 2 of the store fighter data. An owner first hands over fifteen Text widgets through
 * SetCallback, and until then Update does nothing. Each frame compares the server clock with the
 * player's next free-search times. Per tier, it shows either a free-search label with the free
 * count or the gold price with a countdown. Only the first tier also tracks a daily free count
 * with its own reset time; the other two look only at their next start time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BlackmarketFighterUpdate : MonoBehaviour
{
    private Text m_txtLastFreeSerachTimeJunior;
    private Text m_txtTodayFreeSearchTimeJunior;
    private Text m_txtLastFreeSerachTimeMiddle;
    private Text m_txtTodayFreeSearchTimeMiddle;
    private Text m_txtLastFreeSerachTimeSenior;
    private Text m_txtTodayFreeSearchTimeSenior;

    /// <summary>
    /// Captions shown beside the countdown only while a tier is in a paid state.
    /// </summary>
    private Text m_strLastFreeSearchTimeJunior;
    private Text m_strLastFreeSearchTimeMiddle;
    private Text m_strLastFreeSearchTimeSenior;

    private Text m_strCoinUsedJunior;
    private Text m_strCoinUsedMiddle;
    private Text m_strCoinUsedSenior;

    /// <summary>
    /// Show either the free-search text or the gold price of each tier.
    /// </summary>
    private Text m_txtCoinUsedJunior;
    private Text m_txtCoinUsedMiddle;
    private Text m_txtCoinUsedSenior;

    /// <summary>
    /// The order of textList is fixed. Entries 0-5 are countdown and today-count pairs per tier,
    /// 6-8 the countdown captions, and 9-11 and 12-14 the two coin text groups, each group ordered
    /// junior, middle, senior; the array needs at least fifteen entries.
    /// </summary>
    public void SetCallback(Text[] textList)
    {
        m_txtLastFreeSerachTimeJunior = textList[0];
        m_txtTodayFreeSearchTimeJunior = textList[1];
        m_txtLastFreeSerachTimeMiddle = textList[2];
        m_txtTodayFreeSearchTimeMiddle = textList[3];
        m_txtLastFreeSerachTimeSenior = textList[4];
        m_txtTodayFreeSearchTimeSenior = textList[5];
        m_strLastFreeSearchTimeJunior = textList[6];
        m_strLastFreeSearchTimeMiddle = textList[7];
        m_strLastFreeSearchTimeSenior = textList[8];
        m_strCoinUsedJunior = textList[9];
        m_strCoinUsedMiddle = textList[10];
        m_strCoinUsedSenior = textList[11];
        m_txtCoinUsedJunior = textList[12];
        m_txtCoinUsedMiddle = textList[13];
        m_txtCoinUsedSenior = textList[14];
    }

    void Update()
    {
        // Only the first six widgets are checked; the other nine are assumed to be set by the same
        // SetCallback call.
        if (m_txtLastFreeSerachTimeJunior != null
            && m_txtTodayFreeSearchTimeJunior != null
            && m_txtLastFreeSerachTimeMiddle != null
            && m_txtTodayFreeSearchTimeMiddle != null
            && m_txtLastFreeSerachTimeSenior != null
            && m_txtTodayFreeSearchTimeSenior != null)
        {
            var storeFighterStaticData = DataMgr.Instance.StoreFighterData;
            int dailyLimitJunior = (int)storeFighterStaticData[0]["daily_free_num_limit"];
            int dailyLimitMiddle = (int)storeFighterStaticData[1]["daily_free_num_limit"];
            int dailyLimitSenior = (int)storeFighterStaticData[2]["daily_free_num_limit"];

            int priceJunior = (int)storeFighterStaticData[0]["gold"];
            int priceMiddle = (int)storeFighterStaticData[1]["gold"];
            int priceSenior = (int)storeFighterStaticData[2]["gold"];

            // A positive junior count means a free search is still allowed today.
            int dailyCountJunior = GameData.Instance.CurrentPlayerData.mPlayerStoreFighter.DailyCount0;

            DateTime serverTime = Britero.Core.Watch.Instance.Now;
            DateTime nextDailyCountResetTime = GameData.Instance.CurrentPlayerData.mPlayerStoreFighter.NextDailyCountResetTime0;
            DateTime nextStartTimeJunior = GameData.Instance.CurrentPlayerData.mPlayerStoreFighter.NextStartTime0;
            DateTime nextStartTimeMiddle = GameData.Instance.CurrentPlayerData.mPlayerStoreFighter.NextStartTime1;
            DateTime nextStartTimeSenior = GameData.Instance.CurrentPlayerData.mPlayerStoreFighter.NextStartTime2;

            TimeSpan timeSpanParaJunior = nextDailyCountResetTime - serverTime;
            TimeSpan timeSpanJuinor = nextStartTimeJunior - serverTime;
            TimeSpan timeSpanMiddle = nextStartTimeMiddle - serverTime;
            TimeSpan timeSpanSenior = nextStartTimeSenior - serverTime;

            // Once the daily reset time has passed, the stored count is stale, so it is shown as
            // the full limit until the player data changes.
            if (nextDailyCountResetTime < serverTime)
            {
                dailyCountJunior = dailyLimitJunior;
            }

            // The junior tier has three states. If the cooldown is over and count is left, the
            // search is free. If count is left but the cooldown runs, it shows the price and a
            // countdown to the next start. If no count is left, it shows the price and a countdown
            // to the daily reset.
            if (nextStartTimeJunior < serverTime && dailyCountJunior > 0)
            {
                m_txtLastFreeSerachTimeJunior.gameObject.SetActive(false);
                m_txtTodayFreeSearchTimeJunior.gameObject.SetActive(true);
                m_strLastFreeSearchTimeJunior.gameObject.SetActive(false);

                m_txtCoinUsedJunior.text = TextData.Instance["the_free_search_time"];
                // Free and paid states use two fixed colors, so the coin text shows at a glance
                // which one applies.
                m_txtCoinUsedJunior.color = new Color(1.0f, 249.0f / 255.0f, 171.0f / 255.0f);

                m_txtTodayFreeSearchTimeJunior.text = string.Format(TextData.Instance["today_free_search_times"], dailyCountJunior, dailyLimitJunior);
            }
            else if (dailyCountJunior > 0)
            {
                m_txtLastFreeSerachTimeJunior.gameObject.SetActive(true);
                m_txtTodayFreeSearchTimeJunior.gameObject.SetActive(false);
                m_strLastFreeSearchTimeJunior.gameObject.SetActive(true);

                m_txtCoinUsedJunior.text = priceJunior.ToString();
                m_txtCoinUsedJunior.color = new Color(252.0f / 255.0f, 91.0f / 255.0f, 127.0f / 255.0f);

                // The countdown uses the Hours component, so whole days are dropped: 1 day 2 h 3
                // min 4 s shows "02:03:04".
                m_txtLastFreeSerachTimeJunior.text = string.Format("{0:d2}:{1:d2}:{2:d2}", timeSpanJuinor.Hours, timeSpanJuinor.Minutes, timeSpanJuinor.Seconds);
            }
            else
            {
                m_txtLastFreeSerachTimeJunior.gameObject.SetActive(true);
                m_txtTodayFreeSearchTimeJunior.gameObject.SetActive(false);
                m_strLastFreeSearchTimeJunior.gameObject.SetActive(true);

                m_txtCoinUsedJunior.text = priceJunior.ToString();
                m_txtCoinUsedJunior.color = new Color(252.0f / 255.0f, 91.0f / 255.0f, 127.0f / 255.0f);

                m_txtLastFreeSerachTimeJunior.text = string.Format("{0:d2}:{1:d2}:{2:d2}", timeSpanParaJunior.Hours, timeSpanParaJunior.Minutes, timeSpanParaJunior.Seconds);
            }

            // The middle tier has no daily count; once its start time has passed, it is shown as
            // free, with the limit as both numbers.
            if (nextStartTimeMiddle < serverTime)
            {
                m_txtLastFreeSerachTimeMiddle.gameObject.SetActive(false);
                m_txtTodayFreeSearchTimeMiddle.gameObject.SetActive(true);
                m_strLastFreeSearchTimeMiddle.gameObject.SetActive(false);

                m_txtCoinUsedMiddle.text = TextData.Instance["the_free_search_time"];
                m_txtCoinUsedMiddle.color = new Color(1.0f, 249.0f / 255.0f, 171.0f / 255.0f);

                m_txtTodayFreeSearchTimeMiddle.text = string.Format(TextData.Instance["today_free_search_times"], dailyLimitMiddle, dailyLimitMiddle);
            }
            else
            {
                m_txtLastFreeSerachTimeMiddle.gameObject.SetActive(true);
                m_txtTodayFreeSearchTimeMiddle.gameObject.SetActive(false);
                m_strLastFreeSearchTimeMiddle.gameObject.SetActive(true);

                m_txtCoinUsedMiddle.text = priceMiddle.ToString();
                m_txtCoinUsedMiddle.color = new Color(252.0f / 255.0f, 91.0f / 255.0f, 127.0f / 255.0f);

                m_txtLastFreeSerachTimeMiddle.text = string.Format("{0:d2}:{1:d2}:{2:d2}", timeSpanMiddle.Hours, timeSpanMiddle.Minutes, timeSpanMiddle.Seconds);
            }

            if (nextStartTimeSenior < serverTime)
            {
                m_txtLastFreeSerachTimeSenior.gameObject.SetActive(false);
                m_txtTodayFreeSearchTimeSenior.gameObject.SetActive(true);
                m_strLastFreeSearchTimeSenior.gameObject.SetActive(false);

                m_txtCoinUsedSenior.text = TextData.Instance["the_free_search_time"];
                m_txtCoinUsedSenior.color = new Color(1.0f, 249.0f / 255.0f, 171.0f / 255.0f);

                m_txtTodayFreeSearchTimeSenior.text = string.Format(TextData.Instance["today_free_search_times"], dailyLimitSenior, dailyLimitSenior);
            }
            else
            {
                m_txtLastFreeSerachTimeSenior.gameObject.SetActive(true);
                m_txtTodayFreeSearchTimeSenior.gameObject.SetActive(false);
                m_strLastFreeSearchTimeSenior.gameObject.SetActive(true);

                m_txtCoinUsedSenior.text = priceSenior.ToString();
                m_txtCoinUsedSenior.color = new Color(252.0f / 255.0f, 91.0f / 255.0f, 127.0f / 255.0f);

                // TotalHours is cast to int here, so hours keep counting past a day: 1 day 2 h 3
                // min 4 s shows "26:03:04".
                m_txtLastFreeSerachTimeSenior.text = string.Format("{0:d2}:{1:d2}:{2:d2}", (int)timeSpanSenior.TotalHours, timeSpanSenior.Minutes, timeSpanSenior.Seconds);
            }
        }
    }
}
