/*
 * Builds and runs a three-tier fighter draft panel (junior, middle and senior), where each tier
 * has a button, labels, a fighter animation, a background and an effect object. Create
 * instantiates the prefab, caches its children by name, passes the countdown and cost texts to a
 * script on the prefab root, and wires the tier buttons. Only one tier is selected at a time, and
 * m_buttonSelected holds it. ChangeSelectState restyles whichever tier that field points to, so
 * callers turn a tier off before reassigning the field and on after. OnSearchOnce and OnSearchTen
 * price the draft for the selected tier, then either open a coin scene or call the server and push
 * a result scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;

public class BlackmarketFighterPan
{
    /// <summary>
    /// Root of the instantiated panel prefab; it is null until Create runs, so every other public
    /// method needs Create first.
    /// </summary>
    private GameObject ObjectInstance { get; set; }

    // dynamic
    private Button m_btnJuniorBlackmarket = null;
    private Text m_strJuniorBlackmarket = null;
    private Text m_strJuniorFighterQuality = null;
    private Text m_strLastFreeSearchTimeJunior = null;
    private Text m_txtLastFreeSerachTimeJunior = null;
    private Text m_txtTodayFreeSearchTimeJunior = null;
    private Text m_strCoinUsedJunior = null;
    private Text m_txtCoinUsedJunior = null;

    private Button m_btnMiddleBlackmarket = null;
    private Text m_strMiddleBlackmarket = null;
    private Text m_strMiddleFighterQuality = null;
    private Text m_strLastFreeSearchTimeMiddle = null;
    private Text m_txtLastFreeSerachTimeMiddle = null;
    private Text m_txtTodayFreeSearchTimeMiddle = null;
    private Text m_strCoinUsedMiddle = null;
    private Text m_txtCoinUsedMiddle = null;

    private Button m_btnSeniorBlackmarket = null;
    private Text m_strSeniorBlackmarket = null;
    private Text m_strSeniorFighterQuality = null;
    private Text m_strLastFreeSearchTimeSenior = null;
    private Text m_txtLastFreeSerachTimeSenior = null;
    private Text m_txtTodayFreeSearchTimeSenior = null;
    private Text m_strCoinUsedSenior = null;
    private Text m_txtCoinUsedSenior = null;

    /// <summary>
    /// Played while a tier is selected and stopped when it is deselected; ChangeSelectState is the
    /// only code that touches them.
    /// </summary>
    private Animation m_aniFighterJunior = null;
    private Animation m_aniFighterMiddle = null;
    private Animation m_aniFighterSenior = null;

    /// <summary>
    /// The Image on each tier button; these references also act as the tier identity, compared
    /// against m_buttonSelected.
    /// </summary>
    private Image m_imgJuniorBlackmarket = null;

    private Image m_imgMiddleBlackmarket = null;
    private Image m_imgSeniorBlackmarket = null;

    /// <summary>
    /// Effect objects shown while the panel is on top; they are hidden by OnLostTop and by a
    /// finished draft, and shown again by OnBecomeTop and RefreshData.
    /// </summary>
    private GameObject m_panEffJuniorBlackmarket = null;
    private GameObject m_panEffMiddleBlackmarket = null;
    private GameObject m_panEffSeniorBlackmarket = null;

    private Image m_imgBgJunior = null;
    private Image m_imgBgMiddle = null;
    private Image m_imgBgSenior = null;

    /// <summary>
    /// Scene that owns the panel, kept so OnSearch can instantiate a prompt under its root.
    /// </summary>
    private Britero.Scene m_scnene = null;

    /// <summary>
    /// The selected tier's button Image, or null when nothing is selected; it decides the restyle
    /// target and the tier sent to the server.
    /// </summary>
    private Image m_buttonSelected = null;
	
	/// <summary>
	/// searchTenButton is owned by the caller; the tier handlers only toggle whether it can be
	/// clicked.
	/// </summary>
	public void Create(Britero.Scene scene, Button searchTenButton)
	{
        m_scnene = scene;

        // Each FindChildObject result below is used directly, so a missing child name in the
        // prefab fails here rather than later.
        ObjectInstance = scene.InstantiatePrefab (scene.RootObject, "UI/Blackmarket/blackmarket_fighter", true);
        m_btnJuniorBlackmarket = Britero.Scene.FindChildObject(ObjectInstance, "btn_junior_blackmarket").GetComponent<Button>();
        m_strJuniorBlackmarket = Britero.Scene.FindChildObject(ObjectInstance, "str_junior_blackmarket").GetComponent<Text>();
        m_strJuniorFighterQuality = Britero.Scene.FindChildObject(ObjectInstance, "str_junior_fighter_quality").GetComponent<Text>();
        m_strLastFreeSearchTimeJunior = Britero.Scene.FindChildObject(ObjectInstance, "str_last_free_search_time_junior").GetComponent<Text>();
        m_txtLastFreeSerachTimeJunior = Britero.Scene.FindChildObject(ObjectInstance, "txt_last_free_serach_time_junior").GetComponent<Text>();
        m_txtTodayFreeSearchTimeJunior = Britero.Scene.FindChildObject(ObjectInstance, "txt_today_free_search_time_junior").GetComponent<Text>();
        m_strCoinUsedJunior = Britero.Scene.FindChildObject(ObjectInstance, "str_coin_used_junior").GetComponent<Text>();
        m_txtCoinUsedJunior = Britero.Scene.FindChildObject(ObjectInstance, "txt_coin_used_junior").GetComponent<Text>();

        m_btnMiddleBlackmarket = Britero.Scene.FindChildObject(ObjectInstance, "btn_middle_blackmarket").GetComponent<Button>();
        m_strMiddleBlackmarket = Britero.Scene.FindChildObject(ObjectInstance, "str_middle_blackmarket").GetComponent<Text>();
        m_strMiddleFighterQuality = Britero.Scene.FindChildObject(ObjectInstance, "str_middle_fighter_quality").GetComponent<Text>();
        m_strLastFreeSearchTimeMiddle = Britero.Scene.FindChildObject(ObjectInstance, "str_last_free_search_time_middle").GetComponent<Text>();
        m_txtLastFreeSerachTimeMiddle = Britero.Scene.FindChildObject(ObjectInstance, "txt_last_free_serach_time_middle").GetComponent<Text>();
        m_txtTodayFreeSearchTimeMiddle = Britero.Scene.FindChildObject(ObjectInstance, "txt_today_free_search_time_middle").GetComponent<Text>();
        m_strCoinUsedMiddle = Britero.Scene.FindChildObject(ObjectInstance, "str_coin_used_middle").GetComponent<Text>();
        m_txtCoinUsedMiddle = Britero.Scene.FindChildObject(ObjectInstance, "txt_coin_used_middle").GetComponent<Text>();

        m_btnSeniorBlackmarket = Britero.Scene.FindChildObject(ObjectInstance, "btn_senior_blackmarket").GetComponent<Button>();
        m_strSeniorBlackmarket = Britero.Scene.FindChildObject(ObjectInstance, "str_senior_blackmarket").GetComponent<Text>();
        m_strSeniorFighterQuality = Britero.Scene.FindChildObject(ObjectInstance, "str_senior_fighter_quality").GetComponent<Text>();
        m_strLastFreeSearchTimeSenior = Britero.Scene.FindChildObject(ObjectInstance, "str_last_free_search_time_senior").GetComponent<Text>();
        m_txtLastFreeSerachTimeSenior = Britero.Scene.FindChildObject(ObjectInstance, "txt_last_free_serach_time_senior").GetComponent<Text>();
        m_txtTodayFreeSearchTimeSenior = Britero.Scene.FindChildObject(ObjectInstance, "txt_today_free_search_time_senior").GetComponent<Text>();
        m_strCoinUsedSenior = Britero.Scene.FindChildObject(ObjectInstance, "str_coin_used_senior").GetComponent<Text>();
        m_txtCoinUsedSenior = Britero.Scene.FindChildObject(ObjectInstance, "txt_coin_used_senior").GetComponent<Text>();

        m_aniFighterJunior = Britero.Scene.FindChildObject(ObjectInstance, "img_fighter_junior").GetComponent<Animation>();
        m_aniFighterMiddle = Britero.Scene.FindChildObject(ObjectInstance, "img_fighter_middle").GetComponent<Animation>();
        m_aniFighterSenior = Britero.Scene.FindChildObject(ObjectInstance, "img_fighter_senior").GetComponent<Animation>();

        // The button's own Image is both the highlight surface and the selection key.
        m_imgJuniorBlackmarket = m_btnJuniorBlackmarket.gameObject.GetComponent<Image> ();
        m_imgMiddleBlackmarket = m_btnMiddleBlackmarket.gameObject.GetComponent<Image> ();
        m_imgSeniorBlackmarket = m_btnSeniorBlackmarket.gameObject.GetComponent<Image> ();

        // Effect objects are kept as GameObjects because they are only ever toggled with
        // SetActive.
        m_panEffJuniorBlackmarket = Britero.Scene.FindChildObject(ObjectInstance, "eff_junior_blackmarket");
        m_panEffMiddleBlackmarket = Britero.Scene.FindChildObject(ObjectInstance, "eff_middle_blackmarket");
        m_panEffSeniorBlackmarket = Britero.Scene.FindChildObject(ObjectInstance, "eff_senior_blackmarket");

        m_imgBgJunior = Britero.Scene.FindChildObject(ObjectInstance, "img_bg_junior").GetComponent<Image>();
        m_imgBgMiddle = Britero.Scene.FindChildObject(ObjectInstance, "img_bg_middle").GetComponent<Image>();
        m_imgBgSenior = Britero.Scene.FindChildObject(ObjectInstance, "img_bg_senior").GetComponent<Image>();

        // With RequireReceiver, Unity reports an error if no component on the prefab root handles
        // SetCallback. The receiver gets the texts in this exact order, so keep the order in step
        // with it.
        ObjectInstance.SendMessage ("SetCallback", new Text[]{
            m_txtLastFreeSerachTimeJunior
            ,m_txtTodayFreeSearchTimeJunior
            ,m_txtLastFreeSerachTimeMiddle
            ,m_txtTodayFreeSearchTimeMiddle
            ,m_txtLastFreeSerachTimeSenior
            ,m_txtTodayFreeSearchTimeSenior
            ,m_strLastFreeSearchTimeJunior
            ,m_strLastFreeSearchTimeMiddle
            ,m_strLastFreeSearchTimeSenior
            ,m_strCoinUsedJunior
            ,m_strCoinUsedMiddle
            ,m_strCoinUsedSenior
            ,m_txtCoinUsedJunior
            ,m_txtCoinUsedMiddle
            ,m_txtCoinUsedSenior
        }, SendMessageOptions.RequireReceiver);

        // The panel starts with no tier selected, so the first click takes the branch with no
        // previous tier to restyle.
        m_buttonSelected = null;
        // Tier click handler; the middle and senior handlers below follow the same pattern with
        // their own Image.
        Britero.Scene.AddButtonAction(m_btnJuniorBlackmarket, () =>
        {
            // Clicking the tier that is already selected does nothing, so its animation and sound
            // are not restarted.
            if(m_buttonSelected == m_imgJuniorBlackmarket)
            {
                return;
            }

            // The old tier must be restyled to unselected while m_buttonSelected still points at
            // it, because ChangeSelectState reads the field rather than taking a parameter.
            if(m_buttonSelected != null)
            {
                ChangeSelectState(false);
                m_buttonSelected = m_imgJuniorBlackmarket;
                ChangeSelectState(true);
            }
            else
            {
                m_buttonSelected = m_imgJuniorBlackmarket;
                ChangeSelectState(true);
            }
            // The ten-draw button is disabled for the junior tier.
            searchTenButton.interactable = false;
        }, false);

        // Handler for the middle tier, identical to the junior one apart from the tier Image.
        Britero.Scene.AddButtonAction(m_btnMiddleBlackmarket, () =>
        {
            if(m_buttonSelected == m_imgMiddleBlackmarket)
            {
                return;
            }
                
            if(m_buttonSelected != null)
            {
                ChangeSelectState(false);
                m_buttonSelected = m_imgMiddleBlackmarket;
                ChangeSelectState(true);
            }
            else
            {
                m_buttonSelected = m_imgMiddleBlackmarket;
                ChangeSelectState(true);
            }
            // The middle tier also disables the ten-draw button.
            searchTenButton.interactable = false;
        }, false);

        // Handler for the senior tier; it differs from the other two only in enabling the ten-draw
        // button.
        Britero.Scene.AddButtonAction(m_btnSeniorBlackmarket, () =>
        {
            if(m_buttonSelected == m_imgSeniorBlackmarket)
            {
                return;
            }

            if(m_buttonSelected != null)
            {
                ChangeSelectState(false);
                m_buttonSelected = m_imgSeniorBlackmarket;
                ChangeSelectState(true);
            }
            else
            {
                m_buttonSelected = m_imgSeniorBlackmarket;
                ChangeSelectState(true);
            }
            // Only the senior selection enables the ten-draw button, which matches OnSearch giving
            // a special price only to the senior tier when times is 10.
            searchTenButton.interactable = true;
        }, false);
	}

    /// <summary>
    /// Clears the selection and refills costs and labels from data. It does not reset
    /// searchTenButton, so that button keeps the state set by the last tier click.
    /// </summary>
    public void RefreshData()
    {
        // This restyles the old tier before the field is cleared; clearing first would make
        // ChangeSelectState match no tier and leave the selected colours on screen.
        if(m_buttonSelected != null)
        {
            ChangeSelectState(false);
            m_buttonSelected = null;
        }

        // update coin costs
        JsonData storeData = DataMgr.Instance.StoreFighterData;
        // Store rows are read by index: row 0 is junior, 1 is middle and 2 is senior. The "gold"
        // field is the coin price of one draft. The same indices are used in OnSearch.
        int silverCost = (int)storeData[0]["gold"];
        int goldCost = (int)storeData[1]["gold"];
        int platinumCost = (int)storeData[2]["gold"];
        // Only the numbers are written here; the label texts come from the localized table below.
        m_txtCoinUsedJunior.text = silverCost.ToString();
        m_txtCoinUsedMiddle.text = goldCost.ToString();
        m_txtCoinUsedSenior.text = platinumCost.ToString();

        // update all tips texts
        m_strJuniorFighterQuality.text = TextData.Instance["fighter_quality"];
        m_strLastFreeSearchTimeJunior.text = TextData.Instance["last_free_search_time"];
        m_strCoinUsedJunior.text = TextData.Instance["coin_used"];
        m_strMiddleFighterQuality.text = TextData.Instance["fighter_quality"];
        m_strLastFreeSearchTimeMiddle.text = TextData.Instance["last_free_search_time"];
        m_strCoinUsedMiddle.text = TextData.Instance["coin_used"];
        m_strSeniorFighterQuality.text = TextData.Instance["fighter_quality"];
        m_strLastFreeSearchTimeSenior.text = TextData.Instance["last_free_search_time"];
        m_strCoinUsedSenior.text = TextData.Instance["coin_used"];

        // Effects are switched back on in case a finished draft or OnLostTop hid them.
        m_panEffJuniorBlackmarket.SetActive(true);
        m_panEffMiddleBlackmarket.SetActive(true);
        m_panEffSeniorBlackmarket.SetActive(true);
    }

	/// <summary>
	/// Shows or hides the whole panel through its prefab root.
	/// </summary>
	public void SetActive(bool isActive)
	{
		ObjectInstance.SetActive(isActive);
	}

	/// <summary>
	/// This uses activeInHierarchy, so it returns false when a parent is inactive even if the
	/// panel's own flag is set.
	/// </summary>
	public bool GetActive()
	{
		return ObjectInstance.activeInHierarchy;
	}

    /// <summary>
    /// Hides the tier effects while another scene is on top of this panel.
    /// </summary>
    public void OnLostTop()
    {
        m_panEffJuniorBlackmarket.SetActive(false);
        m_panEffMiddleBlackmarket.SetActive(false);
        m_panEffSeniorBlackmarket.SetActive(false);
    }

    /// <summary>
    /// Restores the tier effects when the panel is on top again.
    /// </summary>
    public void OnBecomeTop()
    {
        m_panEffJuniorBlackmarket.SetActive(true);
        m_panEffMiddleBlackmarket.SetActive(true);
        m_panEffSeniorBlackmarket.SetActive(true);
    }

    /// <summary>
    /// Selected highlight for the tier button: white at alpha 180/255.
    /// </summary>
    private static readonly Color defaultWhiteColor = new Color(1f, 1f, 1f, 180.0f/255.0f);
    /// <summary>
    /// Selected tier background: white at alpha 128/255.
    /// </summary>
    private static readonly Color defaultWhiteAlphaColor = new Color(1f, 1f, 1f, 128.0f/255.0f);
    /// <summary>
    /// Unselected tier button: black at alpha 180/255.
    /// </summary>
    private static readonly Color defaultBlackColor = new Color(0f, 0f, 0f, 180.0f/255.0f);
    /// <summary>
    /// Unselected styling colours for the tier's labels.
    /// </summary>
    private static readonly Color defaultGreyColor = new Color(201.0f/255.0f, 201.0f/255.0f, 201.0f/255.0f, 255.0f/255.0f);
    private static readonly Color defaultBlueColor = new Color(76.0f/255.0f, 253.0f/255.0f, 242.0f/255.0f);
    private static readonly Color defaultRedColor = new Color(252.0f/255.0f, 91.0f/255.0f, 127.0f/255.0f);
    /// <summary>
    /// Restyles only the tier that m_buttonSelected points to. When it is null, or matches no tier
    /// Image, no branch runs and nothing changes.
    /// </summary>
    public void ChangeSelectState(bool isSelect)
    {
        // Selected style: button highlight, black texts, translucent background, a playing
        // animation and a tier-specific sound. The unselected style below reverses each of these
        // settings.
        if(isSelect)
        {
            // Each branch sets the same set of elements, so adding an element to a tier means
            // adding it to both the selected and unselected branches.
            if(m_buttonSelected == m_imgJuniorBlackmarket)
            {
                m_imgJuniorBlackmarket.color = defaultWhiteColor;
                m_strJuniorBlackmarket.color = Color.black;
                m_strJuniorFighterQuality.color = Color.black;
                m_strLastFreeSearchTimeJunior.color = Color.black;
                m_txtLastFreeSerachTimeJunior.color = Color.black;
                m_txtTodayFreeSearchTimeJunior.color = Color.black;
                m_strCoinUsedJunior.color = Color.black;
                m_txtCoinUsedJunior.color = Color.black;

                m_imgBgJunior.color = defaultWhiteAlphaColor;

                m_aniFighterJunior.Play();
                AudioManager.Instance.PlaySoundEffect("ui/shop_junior");
            }
            else if(m_buttonSelected == m_imgMiddleBlackmarket)
            {
                m_imgMiddleBlackmarket.color = defaultWhiteColor;
                m_strMiddleBlackmarket.color = Color.black;
                m_strMiddleFighterQuality.color = Color.black;
                m_strLastFreeSearchTimeMiddle.color = Color.black;
                m_txtLastFreeSerachTimeMiddle.color = Color.black;
                m_txtTodayFreeSearchTimeMiddle.color = Color.black;
                m_strCoinUsedMiddle.color = Color.black;
                m_txtCoinUsedMiddle.color = Color.black;

                m_imgBgMiddle.color = defaultWhiteAlphaColor;

                m_aniFighterMiddle.Play();
                AudioManager.Instance.PlaySoundEffect("ui/shop_middle");
            }
            else if(m_buttonSelected == m_imgSeniorBlackmarket)
            {
                m_imgSeniorBlackmarket.color = defaultWhiteColor;
                m_strSeniorBlackmarket.color = Color.black;
                m_strSeniorFighterQuality.color = Color.black;
                m_strLastFreeSearchTimeSenior.color = Color.black;
                m_txtLastFreeSerachTimeSenior.color = Color.black;
                m_txtTodayFreeSearchTimeSenior.color = Color.black;
                m_strCoinUsedSenior.color = Color.black;
                m_txtCoinUsedSenior.color = Color.black;

                m_imgBgSenior.color = defaultWhiteAlphaColor;

                m_aniFighterSenior.Play();
                AudioManager.Instance.PlaySoundEffect("ui/shop_senior");
            }
        }
        else
        {
            // Unselected style: dark button, white title, coloured labels and cost, an opaque
            // white background and a stopped animation. No sound plays here.
            if(m_buttonSelected == m_imgJuniorBlackmarket)
            {
                m_imgJuniorBlackmarket.color = defaultBlackColor;
                m_strJuniorBlackmarket.color = Color.white;
                m_strJuniorFighterQuality.color = defaultBlueColor;
                m_strLastFreeSearchTimeJunior.color = defaultGreyColor;
                m_txtLastFreeSerachTimeJunior.color = Color.white;
                m_txtTodayFreeSearchTimeJunior.color = Color.white;
                m_strCoinUsedJunior.color = defaultBlueColor;
                m_txtCoinUsedJunior.color = defaultRedColor;

                m_imgBgJunior.color = Color.white;

                m_aniFighterJunior.Stop();
            }
            else if(m_buttonSelected == m_imgMiddleBlackmarket)
            {
                m_imgMiddleBlackmarket.color = defaultBlackColor;
                m_strMiddleBlackmarket.color = Color.white;
                m_strMiddleFighterQuality.color = defaultBlueColor;
                m_strLastFreeSearchTimeMiddle.color = defaultGreyColor;
                m_txtLastFreeSerachTimeMiddle.color = Color.white;
                m_txtTodayFreeSearchTimeMiddle.color = Color.white;
                m_strCoinUsedMiddle.color = defaultBlueColor;
                m_txtCoinUsedMiddle.color = defaultRedColor;

                m_imgBgMiddle.color = Color.white;

                m_aniFighterMiddle.Stop();
            }
            else if(m_buttonSelected == m_imgSeniorBlackmarket)
            {
                m_imgSeniorBlackmarket.color = defaultBlackColor;
                m_strSeniorBlackmarket.color = Color.white;
                m_strSeniorFighterQuality.color = defaultBlueColor;
                m_strLastFreeSearchTimeSenior.color = defaultGreyColor;
                m_txtLastFreeSerachTimeSenior.color = Color.white;
                m_txtTodayFreeSearchTimeSenior.color = Color.white;
                m_strCoinUsedSenior.color = defaultBlueColor;
                m_txtCoinUsedSenior.color = defaultRedColor;

                m_imgBgSenior.color = Color.white;

                m_aniFighterSenior.Stop();
            }
        }
    }

    /// <summary>
    /// Single draw for the selected tier.
    /// </summary>
    public void OnSearchOnce()
    {
        OnSearch(1);
    }
    
    /// <summary>
    /// Ten draws. The panel only enables the ten-draw button for the senior tier, but OnSearch
    /// itself does not check which tier is selected.
    /// </summary>
    public void OnSearchTen()
    {
        OnSearch(10);
    }

    /// <summary>
    /// Works out the coin cost for the selected tier and draw count, checks the player's coins,
    /// then sends the draft request. Every early return leaves the selection and player data
    /// unchanged.
    /// </summary>
    void OnSearch(int times)
    {
        // With no tier selected, the player gets a localized prompt and no request is made.
        if(m_buttonSelected == null)
        {
            GameObject promptInstance = m_scnene.InstantiatePrefab (m_scnene.RootObject, "UI/Common/prompt", true);
            promptInstance.SendMessage ("init", TextData.Instance["please_select_a_blackmarket"]);

            return;
        }

        // get all data needed from db
        JsonData storeData = DataMgr.Instance.StoreFighterData;
        // The daily free limit is read from row 0 only, and only the junior tier checks the
        // free-chance count.
        int freeChanceTotal = (int)storeData[0]["daily_free_num_limit"];
        PlayerStoreFighter playerStoreFighter = GameData.Instance.CurrentPlayerData.mPlayerStoreFighter;
        // The stored daily count can be stale. It is replaced below when its reset time has
        // already passed.
        int freeChanceCount = playerStoreFighter.DailyCount0;
        DateTime now = Britero.Core.Watch.Instance.Now;
        DateTime freeChanceResetTime = playerStoreFighter.NextDailyCountResetTime0;
        DateTime nextReadyTime0 = playerStoreFighter.NextStartTime0;
        DateTime nextReadyTime1 = playerStoreFighter.NextStartTime1;
        DateTime nextReadyTime2 = playerStoreFighter.NextStartTime2;

        // daily free chances have been reset
        if(freeChanceResetTime < now)
        {
            // Past the reset time, the local count is treated as the full daily limit without
            // writing it back to player data.
            freeChanceCount = freeChanceTotal;
        }

        // blackmarket is the tier index sent to the server and matches the store row index.
        int blackmarket = 0;
        int coinsNeeded = 0;
        if(m_buttonSelected == m_imgJuniorBlackmarket)
        {
            blackmarket = 0;
            coinsNeeded = (int)storeData[0]["gold"];
            // A junior draw is free only when its cooldown has ended and a daily free chance is
            // left. For example, with a price of 50 and zero chances left, it costs 50 even when
            // the cooldown has ended.
            if(nextReadyTime0 < now && freeChanceCount > 0)
            {
                coinsNeeded = 0;
            }
        }
        else if(m_buttonSelected == m_imgMiddleBlackmarket)
        {
            blackmarket = 1;
            coinsNeeded = (int)storeData[1]["gold"];
            // A middle draw is free whenever its cooldown has ended, with no daily limit. This
            // check ignores times, so a ten-draw request here would be priced as one draw.
            if(nextReadyTime1 < now)
            {
                coinsNeeded = 0;
            }
        }
        else if(m_buttonSelected == m_imgSeniorBlackmarket)
        {
            blackmarket = 2;
            coinsNeeded = (int)storeData[2]["gold"];
            // Senior pricing: ten draws cost ten prices, or nine when the cooldown has ended. A
            // single draw is free when the cooldown has ended and costs one price otherwise.
            if(times == 10)
            {
                if(nextReadyTime2 < now)
                {
                    // For example, a price of 100 gives 900 coins for ten draws once the cooldown
                    // has ended, and 1000 coins before that.
                    coinsNeeded *= 9;
                }
                else
                {
                    coinsNeeded *= 10;
                }
            }
            else
            {
                if(nextReadyTime2 < now)
                {
                    coinsNeeded = 0;
                }
            }
        }
        else
        {
            // error happened
            return;
        }

        // The cost is checked locally against the cached coin balance before any request is made.
        // A shortfall opens the coin scene with the missing total and stops here.
        if(coinsNeeded > GameData.Instance.CurrentPlayerData.mPlayerInfo.coins)
        {
            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object> ();
            args["coinsNeeded"] = coinsNeeded;

            // The coin scene receives coinsNeeded as the full cost of the request, not the
            // difference from the player's balance.
            Britero.SceneManager.Instance.PushScene ("BlackmarketNeedMoreCoinsScene", null, args, true, false);

            return;
        }

        // The callback runs on a server reply, and the player data is only updated inside it. The
        // last argument is passed as null.
        HttpClient.DraftFighter(blackmarket, times, delegate(JsonData jsonData)
        {
            // track data with Talking Data
            TalkingGameManager.OnPurchase("draftFighter", times, coinsNeeded/times);

            // The reported unit value uses integer division. For example, 900 for ten draws gives
            // 90, and a free single draw gives 0.
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

            // stop animation
            m_panEffJuniorBlackmarket.SetActive(false);
            // All three tier effects are hidden before the result scene is pushed on top of this
            // panel. OnBecomeTop or RefreshData shows them again.
            m_panEffMiddleBlackmarket.SetActive(false);
            m_panEffSeniorBlackmarket.SetActive(false);

            System.Collections.Generic.Dictionary<string, object> args = new System.Collections.Generic.Dictionary<string, object> ();
            // The result scene gets the reply's lstDraftResult value as it was received, with no
            // parsing here.
            args ["draftResultList"] = jsonData ["lstDraftResult"];

            Britero.SceneManager.Instance.PushScene ("BlackmarketFighterResultScene", null, args, true, false);
        }, null);
    }
}
