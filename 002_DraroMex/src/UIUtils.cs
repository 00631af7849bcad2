/*
 * Static helpers shared by UI scenes. They show prompts, message boxes and a waiting screen
 * through the scene manager, and load sprites from Resources by building path strings from keys
 * and ratings. They also gate features by comparing the current player's level or VIP with
 * thresholds read from DataMgr. The Enter methods chain these: an unlock check comes first, then a
 * server request whose callback refreshes player data before the scene changes. Static state is
 * kept in a flag that limits the waiting screen to one instance and in a reference count for the
 * main camera's blur.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Text;
using Britero;
using Britero.Core;
using LitJson;

/**
 * @Brief: 界面帮助类. 
 */
public static class UIUtils
{
	/// <summary>
	/// GetRatingColor indexes this by rating minus 2, so the five entries cover ratings 2 to 6;
	/// s_ratingColorsHex lists the same colors as hex text in the same order.
	/// </summary>
	public static Color[] s_ratingColors = new Color[]{
		new Color(1, 1, 1),
		new Color(0.29803921568627450980392156862745f, 0.99215686274509803921568627450980f, 0.52941176470588235294117647058824f),
		new Color(0.35294117647058823529411764705882f, 0.70980392156862745098039215686275f, 0.98431372549019607843137254901961f),
		new Color(0.98039215686274509803921568627451f, 0.44313725490196078431372549019608f, 1),
		new Color(1, 0.81960784313725490196078431372549f, 0.31372549019607843137254901960784f),
	};

	public static string[] s_ratingColorsHex = new string[]{
		"ffffff",
		"4cfd87",
		"5ab5fb",
		"fa71ff",
		"ffd150"
	};

	/// <summary>
	/// Counts outstanding blur requests. SetMainCameraBlur enables the blur on the step from 0 to 1
	/// and disables it when the count falls back to 0.
	/// </summary>
	public static int s_cameraBlurReferenceCount = 0;
	/// <summary>
	/// Set while a waiting screen is shown. It makes ShowWaiting idempotent, so a single
	/// HideWaiting removes the screen however many times ShowWaiting ran.
	/// </summary>
	private static bool s_isShowWaiting;

	static UIUtils()
	{
		// One builder is created here and reused by every caller, so its contents persist between
		// uses unless a caller clears it.
		StringBuilder = new StringBuilder();
	}
	
	public static StringBuilder StringBuilder{ get; set;}

	/**
	 * @Brief: 显示提示信息. 显示游戏中弹出的提示，前一个提示消失，下一个提示才会启动动画显示出来
	 */
	public static void ShowPrompt(Scene scene, string key)
	{
		// The key is resolved through TextData, so an unknown key shows as "?" plus the key, and
		// an unloaded table shows an empty prompt.
		ShowPromptMessage(scene, TextData.Instance[key]);
	}
	
	public static void ShowPromptMessage(Scene scene, string message)
	{
		// A null scene falls back to the top scene, so callers without a scene at hand can still
		// show a prompt.
		if (scene == null) {
			scene = Britero.SceneManager.Instance.GetTopScene();
		}
		
		// The prompt prefab is created under the scene's root object and gets its text through
		// SendMessage to an "init" method on it.
		GameObject prompt = scene.InstantiatePrefab(scene.RootObject, "UI/Common/prompt", true);
		prompt.SendMessage("init", message);	
	}
	
	public static void ShowMessageBox(string message, string buttonText = "OK", UnityEngine.Events.UnityAction confirmDelegate = null)
	{
		// If the pushed scene isn't a MessageBox, the cast yields null and no text or callback is
		// set.
		MessageBox messageBox = Britero.SceneManager.Instance.PushScene("MessageBox", null, null, true, false) as MessageBox;
		if (messageBox != null) {
			// The default "OK" is swapped for the localized "confirm" text; a caller that passes
			// the literal "OK" gets the same swap.
			if (buttonText == "OK") {
				buttonText = TextData.Instance["confirm"];
			}
			messageBox.Init(message, buttonText, confirmDelegate);
		}
	}

	public static void ShowMessageBoxTwoButton(string content, UnityEngine.Events.UnityAction action, bool isBlurCurrentScene = true)
	{
		// The two-button scene receives its text and confirm callback through this dictionary;
		// unlike ShowConfirmBox, no cancel callback is added.
		Dictionary<string, object> custom = new Dictionary<string, object>();
		custom.Add("content", content);
		custom.Add("confirmCallback", action);
		Britero.SceneManager.Instance.PushScene("MessageBoxTwoButton", null, custom, isBlurCurrentScene, false);
	}

	// 显示一个带取消的两个按钮 MessageBox
	public static void ShowConfirmBox(string content, UnityEngine.Events.UnityAction action, UnityEngine.Events.UnityAction cancelAction, bool isBlurCurrentScene = true)
	{
		Dictionary<string, object> custom = new Dictionary<string, object>();
		custom.Add("content", content);
		custom.Add("confirmCallback", action);
		custom.Add("cancelCallback", cancelAction);
		Britero.SceneManager.Instance.PushScene("MessageBoxTwoButton", null, custom, isBlurCurrentScene, false);		
	}

	public static void ShowHelp(string content)
	{
		Dictionary<string, object> custom = new Dictionary<string, object>();
		custom.Add("content", content);
		Britero.SceneManager.Instance.PushScene("MessageBoxHelp", null, custom, true, false);
	}

	/**
	 * @Brief: 显示&关闭通讯中界面.
	 */
	public static void ShowWaiting()
	{
		if (s_isShowWaiting) {
			return;
		}
		
		Britero.SceneManager.Instance.AddWaitingScene("WaitingScreen");
		s_isShowWaiting = true;
	}
	
	public static void HideWaiting()
	{
		if (s_isShowWaiting) {
			Britero.SceneManager.Instance.RemoveWaitingScene();
			s_isShowWaiting = false;
		}
	}

	/**
	 * @Brief: 检查玩家是否已经解锁某功能. 如果未解锁需要弹出 toast 提示信息.
	 */
	public static bool CheckLevelUnlocked(Scene scene, DataMgr.LevelUnlockType type)
	{
		// 因为更换语言文案的问题, 这边列举出来
		string textKey = null;
		// Only these six types have prompt text. Any other type, such as DailyTask, leaves textKey
		// null, so a locked feature returns false without a prompt.
		switch (type) {
		case DataMgr.LevelUnlockType.BloodWar:
			textKey = "bloodwar_unlock_at_level";
			break;
		case DataMgr.LevelUnlockType.LootFragment:
			textKey = "loot_fragment_unlock_at_level";
			break;
		case DataMgr.LevelUnlockType.WorldBoss:
			textKey = "world_boss_unlock_at_level";
			break;
		case DataMgr.LevelUnlockType.Arena:
			textKey = "arena_unlock_at_level";
			break;
		case DataMgr.LevelUnlockType.Reforge:
			textKey = "reforge_unlock_at_level";
			break;
		case DataMgr.LevelUnlockType.LootOil:
			textKey = "loot_oil_field_unlock_at_level";
			break;
		}
		
		int level = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
		// Thresholds are looked up by the enum's integer value as a string key: a type with value
		// 3 reads LevelUnlockData["3"]["level"].
		JsonData unlockData = DataMgr.Instance.LevelUnlockData[((int)type).ToString()];
		int unlockLevel = (int)unlockData["level"];
		// The feature opens at exactly the unlock level: level 10 with unlockLevel 10 passes,
		// while 9 fails and shows the prompt with {0} set to the unlock level.
		if (level < unlockLevel) {
			if (textKey != null) {
				ShowPromptMessage(scene, string.Format(TextData.Instance[textKey], unlockLevel));
			}
			return false;
		}
		return true;
	}

	// 检查某功能是否已经被vip开启
	public static bool CheckVipUnlocked(Scene scene, DataMgr.VipUnlockType type)
	{
		string textKey = null;
		switch (type) {
		case DataMgr.VipUnlockType.AutoEnhance:
			textKey = "auto_enhane_unlock_at_vip";
			break;
		case DataMgr.VipUnlockType.SkipArena:
			textKey = "skip_arena_unlock_at_vip";
			break;
		case DataMgr.VipUnlockType.SkipLootOil:
			textKey = "skip_loot_oil_unlock_at_vip";
			break;
		case DataMgr.VipUnlockType.SkipLootFragment:
			textKey = "skip_loot_fragment_unlock_at_vip";
			break;
		}
		
		int vip = GameData.Instance.CurrentPlayerData.mPlayerInfo.vip;
		JsonData unlockData = DataMgr.Instance.VipUnlockData[((int)type).ToString()];
		int unlockVip = (int)unlockData["level"];
		if (vip < unlockVip) {
			// The prompt is shown only when a scene is given; passing null makes this a silent
			// check.
			if (scene != null) {
				ShowPromptMessage(scene, string.Format(TextData.Instance[textKey], unlockVip));
			}
			return false;
		}
		return true;
	}

	// 检查功能是否被vip等级和等级共同解锁
	public static bool CheckLevelAndVipUnlocked(Scene scene, DataMgr.LevelUnlockType levelUnlockType, DataMgr.VipUnlockType vipUnlockType)
	{
		string textKey = null;
		switch (levelUnlockType) {
		case DataMgr.LevelUnlockType.SkipCampaign:
			textKey = "skip_campaign_unlock_at_level_and_vip";
			break;
		case DataMgr.LevelUnlockType.SkipBloodWar:
			textKey = "skip_bloodwar_unlock_at_level_and_vip";
			break;
		case DataMgr.LevelUnlockType.SpeedXFour:
			textKey = "speed_x_four_unlock_at_level_and_vip";
			break;
		}
		
		int level = GameData.Instance.CurrentPlayerData.mPlayerInfo.level;
		JsonData levelUnlockData = DataMgr.Instance.LevelUnlockData[((int)levelUnlockType).ToString()];
		int unlockLevel = (int)levelUnlockData["level"];
		
		int vip = GameData.Instance.CurrentPlayerData.mPlayerInfo.vip;
		JsonData vipUnlockData = DataMgr.Instance.VipUnlockData[((int)vipUnlockType).ToString()];
		int unlockVip = (int)vipUnlockData["level"];
		
		// Both thresholds must be missed to lock, so reaching either the level or the VIP
		// threshold unlocks. With level 20 of 30 and VIP 2 of 3 this returns false; with VIP 3 it
		// returns true.
		if (level < unlockLevel && vip < unlockVip) {
			if (scene != null) {
				// The text is formatted with {0} as the VIP threshold and {1} as the level
				// threshold.
				ShowPromptMessage(scene, string.Format(TextData.Instance[textKey], unlockVip, unlockLevel));
			}
			return false;
		}
		return true;
	}

	/**
	 * @Brief: 根据名称增加界面特效
	 */
	public static GameObject AddUIEffect(Scene scene, GameObject parent, string name, int xOffset = 0, int yOffset = 0, int delayTime = 2)
	{
		GameObject effect = scene.InstantiatePrefab(parent, "UIEffects/" + name, true);
		// The offsets are added to the prefab's own local position; assigning a Vector2 to
		// localPosition sets local z to 0.
		effect.transform.localPosition = new Vector2(effect.transform.localPosition.x + xOffset, effect.transform.localPosition.y + yOffset);
		// delayTime is in seconds; a value of 0 or less leaves the effect alive for the caller to
		// destroy.
		if (delayTime > 0) {
			UnityEngine.Object.Destroy(effect, delayTime);
		}
		return effect;
	}

	/**
	 * @Brief: 根据 fighterKey 获取图标纹理
	 */
	public static Sprite GetFighterIconSprite(Fighter fighter)
	{
		return GetFighterIconSprite(fighter.FighterKey);
	}
	
	public static Sprite GetFighterIconSprite(string fighterKey)
	{
		string resourceName = "img/fighter/fighter_icon_" + fighterKey;
		Sprite icon = Resources.Load<Sprite>(resourceName);
		// An unknown fighter key falls back to one fixed fighter icon.
		if (icon == null) {
			icon = Resources.Load<Sprite>("img/fighter/fighter_icon_15032");
		}
		return icon;
	}

	/**
	 * @Brief: 获取rating对应颜色
	 */
	public static Color GetRatingColor(int rating)
	{
		// Rating 2 maps to index 0 and rating 6 to index 4; ratings outside 2 to 6 throw
		// IndexOutOfRangeException.
		return s_ratingColors[rating-2];
	}

	public static string GetRatingColorHex(int rating)
	{
		return s_ratingColorsHex[rating-2];
	}

	/**
	 * @Brief: 获取玩家和武将列表框的描边
	 */
	public static Sprite GetRatingListCellEdgeSprite(int rating)
	{
		string resourceName;

		// A positive rating picks a numbered border, so rating 3 loads "board_color_medium_2"; 0
		// or less loads the borders sprite.
		if (rating > 0) {
			resourceName = "img/ui/board_color_medium_" + (rating-1);
		} else {
			resourceName = "img/ui/board_color_medium_borders";
		}
		
		Sprite sprite = Resources.Load<Sprite>(resourceName);
		
		return sprite;
	}

	/**
	 * @Brief: 获取武将详情页面上方的描边
	 */
	public static Sprite GetFighterRatingTopEdgeSprite(int rating)
	{
		// There is no separator before the number, so rating 3 loads "img/ui/board_color_large2".
		// Resources.Load returns null when no sprite exists at the path.
		string resourceName = "img/ui/board_color_large" + (rating-1);
		Sprite sprite = Resources.Load<Sprite>(resourceName);
		
		return sprite;
	}
	
	/**
	 * @Brief: 获取玩家和武将底下小一点的描边
	 */
	public static Sprite GetRatingSmallEdgeSprite(int rating)
	{
		string resourceName = "img/ui/board_color_small" + (rating-1);
		Sprite sprite = Resources.Load<Sprite>(resourceName);
		
		return sprite;
	}

	/**
	 * @Brief: 阵形描边
	 */
	public static Sprite GetRatingFormationEdgeSprite(int rating)
	{
		string resourceName = "img/ui/board_color_formation" + (rating-1);
		Sprite sprite = Resources.Load<Sprite>(resourceName);
		
		return sprite;
	}

	/**
	 * @Brief: 根据国籍获取图片
	 */
	public static Sprite GetFlagSprite(int country)
	{
		string resourceName = "img/flag/icon_country_" + country;
		Sprite sprite = Resources.Load<Sprite>(resourceName);
		return sprite;
	}

	/**
	 * @Brief: 获取导弹icon光圈+人
	 */
	public static Sprite GetMissileBgSprite(Missile missile)
	{
		// The rating in the missile's static data selects the board_rating sprite.
		int rating = (int)missile.StaticData["rating"];
		return GetIconBgSpriteByRating(rating);
	}
	
	public static Sprite GetTitleSpriteByRating(int rating)
	{
		// Builds the same path as GetFighterRatingTopEdgeSprite.
		string resourceName = "img/ui/board_color_large" + (rating-1);
		Sprite sprite = Resources.Load<Sprite>(resourceName);
		return sprite;
	}

	public static Sprite GetMissileIconSprite(Missile missile)
	{
		string resId = (string)missile.StaticData["res_id"];
		string resourceName = "img/missile/missile_icon_" + resId;
		Sprite icon = Resources.Load<Sprite>(resourceName);
		if (icon == null) {
			icon = Resources.Load<Sprite>("img/missile/missile_icon_20001");
		}
		return icon;
	}

	public static Sprite GetMissileIconSprite(string missileTypeId)
	{
		// A dummy missile built from the type id supplies the static data from which the Missile
		// overload reads res_id.
		Missile missile = Missile.MakeDummyMissile(missileTypeId);
		return GetMissileIconSprite(missile);
	}

	public static Sprite GetMissileSprite(Missile missile)
	{
		// Uses the same res_id lookup as GetMissileIconSprite but under the "missile_" prefix.
		string resId = (string)missile.StaticData["res_id"];
		string resourceName = "img/missile/missile_" + resId;
		Sprite missileSprite = Resources.Load<Sprite>(resourceName);
		if (missileSprite == null) {
			missileSprite = Resources.Load<Sprite>("img/missile/missile_icon_20001");
		}
		return missileSprite;
	}
	
	public static Sprite GetMissileSprite(string missileTypeId)
	{
		Missile missile = Missile.MakeDummyMissile(missileTypeId);
		return GetMissileSprite(missile);
	}
	
	/**
	 * @Brief: 获取物品图标
	 */
	public static Sprite GetItemIconSprite(Item item)
	{
		return GetItemIconSprite(item.ItemKey);
	}

	public static Sprite GetItemIconSprite(string itemKey)
	{
		// Key "850001" is remapped to "880001" and uses that item's icon.
		if (itemKey == "850001") {
			itemKey = "880001";
		}
		string resourceName = "img/item/item_icon_" + itemKey;
		Sprite sprite = Resources.Load<Sprite>(resourceName);
		// Unlike the fighter and missile icons, there is no fallback here: a missing icon is
		// logged and null is returned.
		if(sprite == null){
			GameUtils.LogError("can not find icon for:" + itemKey);
		}

		return sprite;
	}

	/**
	 * @Brief: 礼包图标
	 */
	public static Sprite GetGiftPackageIconSprite(string name)
	{
		string resourceName = "img/item/" + name;
		Sprite sprite = Resources.Load<Sprite>(resourceName);
		if(sprite == null){
			GameUtils.LogError("can not find icon for:" + name);
		}
		
		return sprite;
	}

	/**
	 * @Brief: 获取成就图标
	 */
	public static Sprite GetAchievementSprite(int index)
	{
		string resourceName = "img/ui/board_achievement_" + index;
		Sprite sprite = Resources.Load<Sprite>(resourceName);
		if(sprite == null){
			// An unknown index falls back to achievement sprite 0.
			sprite = Resources.Load<Sprite>("img/ui/board_achievement_0");
		}
		
		return sprite;
	}

	/**
	 * @Brief: 显示rating
	 */
	public static void ShowRating(GameObject[] ratingImgs, int rating)
	{
		// Expects at least six images and shows the first rating of them. Rating 3 shows images 0
		// to 2 and hides 3 to 5; a rating of 6 or more shows all six.
		for (int i = 0; i < 6; i ++) {
			if (rating >= i + 1) {
				ratingImgs[i].SetActive(true);
			} else {
				ratingImgs[i].SetActive(false);
			}
		}
	}

	/**
	 * @Brief: 根据item类型获取物品底框
	 */
	public static Sprite GetItemBgSprite(Item item)
	{
		return GetItemBgSprite(item.ItemKey);
	}

	public static Sprite GetItemBgSprite(string itemTypeId)
	{
		string resourceName = null;
		// The listed keys use board_item_2 as their background; every other key uses board_item_1.
		switch (itemTypeId) {
			case "880001":
			case "850001": // 竞技场军资
			case "210012":
			case "210013":
			case "210015":
			case "210017":
			case "210019":
			case "210023":
			case "210029":
				resourceName = "img/ui/board_item_2";
				break;
			default:
				resourceName = "img/ui/board_item_1";
				break;
		}
		
		Sprite sprite = Resources.Load<Sprite>(resourceName);
		return sprite;
	}

	/**
	 * @Brief: 获取rating光圈
	 */
	public static Sprite GetIconBgSpriteByRating(int rating)
	{
		string resourceName = "img/ui/board_rating_" + rating;
		Sprite sprite = Resources.Load<Sprite>(resourceName);
		return sprite;
	}

	/**
	 * @Brief: 获取装备光圈
	 */
	public static Sprite GetEquipmentBgSprite(Equipment equipment)
	{
		int rating = (int)equipment.StaticData["rating"];
		return GetIconBgSpriteByRating(rating);
	}
	
	/**
	 * @Brief: 获取装备图标
	 */
	public static Sprite GetEquipmentIconSprite(Equipment equipment)
	{
		string resourceName = "img/equipment/equipment_icon_" + equipment.EquipmentKey;
		Sprite icon = Resources.Load<Sprite>(resourceName);
		if (icon == null) {
			icon = Resources.Load<Sprite>("img/equipment/equipment_icon_30001");
		}
		return icon;
	}

	/**
	 * @Brief: 每日任务，开屯积宝箱用到了
	 */
	public static GameObject CreateCellByType(Scene scene, GameObject parent, string typeKey, int count, bool isButton = true)
	{
		// The new ActivityItem builds its object under parent, then Refresh fills it for the given
		// type key and count.
		ActivityItem activityItem = new ActivityItem();
		GameObject itemObj = activityItem.Create(scene, parent);
		activityItem.Refresh(typeKey, count, isButton);
		
		return itemObj;
	}

	/**
	 * @Brief: 设置主摄像机.
	 */
	public static void SetMainCameraBlur(bool isBlur, bool isOnlyAddCount = false)
	{
		if (isBlur) {
			// The post-increment compares the old value, so only the first request (0 to 1)
			// enables the blur. With isOnlyAddCount the count still rises without turning the blur
			// on, and the matching release still counts down.
			if (s_cameraBlurReferenceCount++ == 0 && !isOnlyAddCount) {
				Blur blur = Game.Instance.MainCamera.GetComponent<Blur>();
				blur.enabled = true;
			}
		} else {
			// Each release must pair with a request. Two requests and then one release leave the
			// count at 1 and the blur on; the second release reaches 0 and turns it off.
			if (--s_cameraBlurReferenceCount == 0) {
				Blur blur = Game.Instance.MainCamera.GetComponent<Blur>();
				blur.enabled = false;
			}
		}
	}

	public static void SetMainCameraClearFlag(CameraClearFlags flag)
	{
		Game.Instance.MainCamera.camera.clearFlags = flag;
	}

	/*
	 * UI跟随3D物体
	 */
	public static void SetUIPosFromWorldPos(RectTransform UI_Element, Camera cam, GameObject canvas, Vector3 worldPos)
	{
		RectTransform CanvasRect = canvas.GetComponent<RectTransform>();
	
		Vector2 viewPortPos = (Vector2)cam.WorldToViewportPoint(worldPos);
		// Viewport coordinates run from 0 to 1. Scaling them by the canvas size and subtracting
		// half of it gives an offset from the canvas center: on a 1920x1080 canvas, viewport (0.5,
		// 0.5) gives (0, 0) and (1, 0) gives (960, -540). The element lands correctly when its
		// anchors sit at the canvas center.
		Vector2 FinalPos = new Vector2(viewPortPos.x * CanvasRect.sizeDelta.x - CanvasRect.sizeDelta.x * 0.5f, viewPortPos.y * CanvasRect.sizeDelta.y - CanvasRect.sizeDelta.y * 0.5f);
	
		UI_Element.anchoredPosition = FinalPos;
	}

	/**
	 * @Brief: 生成随机名称.
	 */
	public static string GetRandomForceName()
	{
		JsonData data = DataMgr.Instance.PlayerNames;
		int count = data.Count;
		// Random.Range with int bounds excludes the upper bound, so each index runs from 0 to
		// count-1. The three name parts are picked independently and may come from different rows,
		// and the name list must be non-empty.
		int indexFirst = UnityEngine.Random.Range(0, count);
		int indexMid = UnityEngine.Random.Range(0, count);
		int indexLast = UnityEngine.Random.Range(0, count);
		string result = string.Format("{0}{1}{2}", data[indexFirst]["name_first"], data[indexMid]["name_mid"], data[indexLast]["name_last"]);
		return result;
	}
	
	/**
	 * @Brief: 根据类型获取资源地图上 油田的图片
	 */
	public static Sprite GetOilFieldIconSprite(int type){
		string resouceName = "img/ui/oil_field" + type;
		Sprite sprite = Resources.Load<Sprite>(resouceName);
		return sprite;
	}

	public static Sprite GetUISprite(string name){
		var spriteName = "img/ui/" + name;
		Sprite sprite = Resources.Load<Sprite>(spriteName);
		return sprite;
	}
	
	public static Sprite GetAvaterSprite(string name){
		var spriteName = "img/tutorial/" + name;
		Sprite sprite = Resources.Load<Sprite>(spriteName);
		return sprite;
	}

	public static void SetScrollRrectListener(ScrollRect scrollRect, GameObject panTop, GameObject panDown, bool isVertical = true)
	{
		// A 0.01 margin at each end decides visibility: panTop shows while the position is below
		// 0.99, and panDown while it is above 0.01.
		scrollRect.onValueChanged.AddListener((data) => {
			if (panTop != null) {
				panTop.SetActive(isVertical ? scrollRect.verticalNormalizedPosition < .99f : scrollRect.horizontalNormalizedPosition < .99f);
			}
			if (panDown != null) {
				panDown.SetActive(isVertical ? scrollRect.verticalNormalizedPosition > .01f : scrollRect.horizontalNormalizedPosition > .01f);
			}
		});

		// Runs the same test once now, so the indicators are right before the first scroll event.
		if (panTop != null) {
			panTop.SetActive(isVertical ? scrollRect.verticalNormalizedPosition < .99f : scrollRect.horizontalNormalizedPosition < .99f);
		}
		if (panDown != null) {
			panDown.SetActive(isVertical ? scrollRect.verticalNormalizedPosition > .01f : scrollRect.horizontalNormalizedPosition > .01f);
		}
	}

	/**
	 * @Brief: 获取是否有武将可以上阵
	*/
	public static bool CheckUsableFighter(bool isShow = false)
	{
		PlayerFighters playerFighters = GameData.Instance.CurrentPlayerData.mPlayerFighters;
		List<Fighter> fighterList = playerFighters.Fighters;
		// A true isShow skips the loop and is returned unchanged; otherwise the loop stops at the
		// first fighter whose LineupSlotId is empty.
		for (int i = 0; i < fighterList.Count && !isShow; i ++) {
			isShow = fighterList[i].LineupSlotId == string.Empty;
		}
		return isShow;
	}
	
	/**
	 * @Brief: 获取是否有武将位置可以上阵
	 */
	public static bool CheckEmptyLineupSlot()
	{
		PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
		List<LineupSlot> lineupSlots = GameData.Instance.CurrentPlayerData.mPlayerLineupSlots.LineupSlots;
		int count = 0;
		for (int i = 0; i < lineupSlots.Count; i ++) {
			// A slot counts as filled when FighterId is neither null nor empty. The result is true
			// while filled slots are fewer than the player's slot count, for example 4 of 5.
			if (lineupSlots[i].FighterId != null && lineupSlots[i].FighterId != string.Empty) {
				count ++;
			}
		}
		return count < playerInfo.lineupSlotCount;
	}

	/**
	 * @Brief: 获取是否有导弹可以上阵
	*/
	public static bool CheckUsableMissile(bool isShow, string missileId)
	{
		PlayerMissiles playerMissiles = GameData.Instance.CurrentPlayerData.mPlayerMissiles;
		Missile curMissile = playerMissiles.GetMissileByObjectId(missileId);
		
		// An unknown missileId returns isShow unchanged without scanning.
		if (curMissile == null) {
			return isShow;
		}
		
		List<Missile> missileList = playerMissiles.Missiles;
		
		for (int i = 0; i < missileList.Count && !isShow; i ++) {
			// A candidate is unassigned, not innate, and has a different fire_round from the
			// current missile; the first match ends the loop.
			isShow = missileList[i].LineupSlotId == string.Empty && missileList[i].IsInnateMissile == 0 && ((int)missileList[i].StaticData["fire_round"] != (int)curMissile.StaticData["fire_round"]);
		}
		
		return isShow;
	}

	/**
	 * @Brief: 提示是否有新的装备可以穿戴
	 */
	public static bool CheckUsableEquipment(bool isShow, int type)
	{
		PlayerEquipments playerEquipments = GameData.Instance.CurrentPlayerData.mPlayerEquipments;
		
		List<Equipment> equipmentList = playerEquipments.Equipments;
		for (int i = 0; i < equipmentList.Count && !isShow; i ++) {
			// Matches unassigned equipment whose static type equals type; a true isShow on entry
			// is returned without scanning.
			isShow = equipmentList[i].LineupSlotId == string.Empty && ((int)equipmentList[i].StaticData["type"] == type);
		}
		return isShow;
	}

	// 是否有可点击的每日任务
	public static bool CheckUsableDailyTask()
	{
		// DailyTask has no prompt text in CheckLevelUnlocked and scene is null, so a locked state
		// returns false without a prompt.
		if (!CheckLevelUnlocked(null, DataMgr.LevelUnlockType.DailyTask)) {
			return false;
		}

		var dailyTask = GameData.Instance.CurrentPlayerData.mPlayerDailyTask;
		var dailyTaskTypeConfigList = DataMgr.Instance.DailyTaskType;
		for (int i = 0; i < dailyTaskTypeConfigList.Count; i++) {
			var type = (int)dailyTaskTypeConfigList[i]["type"];
			// A task is claimable when its status is 0 and its progress equals the target exactly.
			// StatusList and ProcessList are indexed by the config's type value.
			if (dailyTask.StatusList[type] == 0 && (int)dailyTaskTypeConfigList[i]["target"] == dailyTask.ProcessList[type]) {
				return true;
			}
		}
		return false;
	}

	// 计算研究奖励可以开放的最小等级
	public static bool CheckReasearchUnlock(Scene scene)
	{
		JsonData jsonDataList = DataMgr.Instance.ResearchType;
		// 99 is the starting minimum, so with no research entries the threshold stays at 99.
		int minLevel = 99;
		for (int i = 0; i < jsonDataList.Count; i++) {
			JsonData researchData = jsonDataList[i];
			int level = (int)researchData["level"];
			minLevel = level < minLevel ? level : minLevel;
		}

		if (GameData.Instance.CurrentPlayerData.mPlayerInfo.level < minLevel) {
			ShowPromptMessage(scene, string.Format(TextData.Instance["research_unlock_at"], minLevel));
			return false;
		}
		
		return true;
	}
	
	/**
	 * @Brief: 进入各项玩法
	 * type 是否进入子级页面. 0 - 二级分页面; 1 - 一级主页面的子页面 
	 */
	public static void EnterArena(Scene scene, int type = 0)
	{
		if (!CheckLevelUnlocked(scene, DataMgr.LevelUnlockType.Arena)) {
			return;
		}
		
		// The scene change waits for the server reply. The callback stores the reply in player
		// data first, so the next scene reads fresh state.
		HttpClient.GetPvpInfo(jsonData => {
			GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
			
			// type 0 changes scene from the current one; any other value calls
			// BackToAndChangeToScene with HomeScene and a list naming ChallengeHomeScene and the
			// target scene.
			if (type == 0) {
				Britero.SceneManager.Instance.ChangeToScene("ArenaBaseScene");
			} else {
				List<string> removeSceneNameList = new List<string>();
				removeSceneNameList.Add("ChallengeHomeScene");
				removeSceneNameList.Add("ArenaBaseScene");
				Britero.SceneManager.Instance.BackToAndChangeToScene("HomeScene", removeSceneNameList);
			}
		});
	}
	
	public static void EnterBloodWar(Scene scene, int type = 0)
	{
		if (!CheckLevelUnlocked(scene, DataMgr.LevelUnlockType.BloodWar)) {
			return;
		}
		
		HttpClient.GetPlayerBloodWarState(jsonData => {
			GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
			
			PlayerBloodWarState playerBloodWarState = GameData.Instance.CurrentPlayerData.mPlayerBloodWarState;
			// The target scene depends on the blood war state just loaded, and that same state
			// object is passed on in custom.
			string bloodWarSceneName = BloodWarHelper.GetBloodWarSceneName(playerBloodWarState);
			
			Dictionary<string, object> custom = new Dictionary<string, object>();
			custom["playerBloodWarState"]= playerBloodWarState;
			if (type == 0) {
				Britero.SceneManager.Instance.ChangeToScene(bloodWarSceneName, null, custom);
			} else {
				List<string> removeSceneNameList = new List<string>();
				removeSceneNameList.Add("ChallengeHomeScene");
				removeSceneNameList.Add(bloodWarSceneName);
				Britero.SceneManager.Instance.BackToAndChangeToScene("HomeScene", removeSceneNameList, null, custom);
			}
		});
	}
	
	public static void EnterWorldBoss(Scene scene, int type = 0)
	{
		if (!CheckLevelUnlocked(scene, DataMgr.LevelUnlockType.WorldBoss)) {
			return;
		}
		
		HttpClient.PreWorldBossInfo(jsonData => {
			GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
			
			DateTime startDateTime = Watch.LongToDateTime((long)jsonData["beginTime"]);
			DateTime endDateTime = Watch.LongToDateTime((long)jsonData["endTime"]);
			DateTime currentDateTime = Watch.Instance.Now;
			
			PlayerWorldBoss playerWorldBoss = GameData.Instance.CurrentPlayerData.mPlayerWorldBoss;
			long damage = playerWorldBoss.Damage;
			
			string worldBoxSceneName;
			
			// The campaign scene opens only while the current time is in [beginTime, endTime) and
			// the player has already dealt damage. With damage 0 during the event, the home scene
			// still opens.
			if (currentDateTime >= startDateTime && currentDateTime < endDateTime && damage > 0) {
				worldBoxSceneName = "WorldBossCampaignScene";
			} else {
				worldBoxSceneName = "WorldBossHomeScene";
			}
			
			Dictionary<string, object> custom = new Dictionary<string, object>();
			// The raw reply is passed on, so the chosen scene gets the event data without another
			// request.
			custom["preWorldBossData"]= jsonData;
			if (type == 0) {
				Britero.SceneManager.Instance.ChangeToScene(worldBoxSceneName, null, custom);
			} else {
				List<string> removeSceneNameList = new List<string>();
				removeSceneNameList.Add("ChallengeHomeScene");
				removeSceneNameList.Add(worldBoxSceneName);
				Britero.SceneManager.Instance.BackToAndChangeToScene("HomeScene", removeSceneNameList, null, custom);
			}
		});
	}
	
	public static void EnterLootFragment(Scene scene, int type = 0)
	{
		if (!CheckLevelUnlocked(scene, DataMgr.LevelUnlockType.LootFragment)) {
			return;
		}
		
		HttpClient.GetFragmentSelf(jsonData => {
			GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
			
			Dictionary<string, object> custom = new Dictionary<string, object>();
			custom["reinit"] = 0;
			if (type == 0) {
				Britero.SceneManager.Instance.ChangeToScene("LootFragmentBaseScene", null, custom);
			} else {
				List<string> removeSceneNameList = new List<string>();
				removeSceneNameList.Add("ChallengeHomeScene");
				removeSceneNameList.Add("LootFragmentBaseScene");
				Britero.SceneManager.Instance.BackToAndChangeToScene("HomeScene", removeSceneNameList, null, custom);
			}
		});
	}
	
	public static void EnterLootOilField(Scene Scene, int type = 0)
	{
		if(!CheckLevelUnlocked(Scene, DataMgr.LevelUnlockType.LootOil)){
			return;
		}
		
		HttpClient.GetAllOilField(jsonData =>{
		GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
			
			Dictionary<string, object> custom = new Dictionary<string, object>();
			custom["reinit"] = 0;
			if (type == 0) {
				Britero.SceneManager.Instance.ChangeToScene("LootOilFieldHomePageScene", null, custom);
			} else {
				List<string> removeSceneNameList = new List<string>();
				removeSceneNameList.Add("ChallengeHomeScene");
				removeSceneNameList.Add("LootOilFieldHomePageScene");
				Britero.SceneManager.Instance.BackToAndChangeToScene("HomeScene", removeSceneNameList, null, custom);
			}
		});
	}
	
	public static void EnterResearch(Scene scene, int type = 0)
	{
		// Research makes no server request; only the level check comes before the scene change.
		if (!CheckReasearchUnlock(scene)) {
			return;
		}
		
		if (type == 0) {
			Britero.SceneManager.Instance.ChangeToScene("ResearchListScene");
		} else {
			Britero.SceneManager.Instance.BackToAndChangeToScene("HomeScene", "ResearchListScene");
		}
	}

	/**
	 * @Brief: 获得掉落信息
	 */
	public static List<string> GetDropList(string key)
	{
		var dropMap = DataMgr.Instance.LevelDropMap;
		// Returns the stored list itself, or null for an unknown key.
		if (dropMap.ContainsKey(key)) {
			return dropMap[key];
		}
		
		return null;
	}
}
