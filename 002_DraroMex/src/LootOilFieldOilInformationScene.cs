/*
 * Popup for selling oil: a line chart of the nine most recent history prices up to a given index,
 * the current price, the player's oil and the income from selling all of it. Enter draws the chart
 * at index 8 and sends the scene and price list to the root object's SetParam, whose signature
 * matches LootOilFieldOilInformationUpdate, which calls RefreshData again as newer prices become
 * due. Line segments are pooled in m_whiteLines and reused on each redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Britero;
using Britero.Core;
using LitJson;

public class LootOilFieldOilInformationScene : Scene {
	Text m_txtPrice;
	Text m_txtOil;
	Text m_txtIncome;
	Button m_btnCancel;
	Button m_btnSell;
	/// <summary>
	/// Five y-axis labels, from lowest to highest price.
	/// </summary>
	List<Text> m_txtPriceList;
	/// <summary>
	/// Eight time labels stored from txt_time_8 down to txt_time_1, so slot 0 shows the newest
	/// time.
	/// </summary>
	List<Text> m_txtTimeList;
	/// <summary>
	/// Nine x positions stored from holder_x_9 down to holder_x_1, one per chart point, newest
	/// first.
	/// </summary>
	List<GameObject> m_holderXList;
	GameObject m_holderYMin;
	GameObject m_holderYMax;
	List<GameObject> m_whiteLines;
	
	public LootOilFieldOilInformationScene() {
		CacheGroupName = "lootOilField";
	}
	
	public override GameObject Create() {
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootOilField/loot_oil_field_oil_information");
		m_txtPrice = FindChildObject("txt_price").GetComponent<Text>();
		m_txtOil = FindChildObject("txt_oil").GetComponent<Text>();
		m_txtIncome = FindChildObject("txt_income").GetComponent<Text>();
		m_btnCancel = FindChildObject("btn_cancel").GetComponent<Button>();
		m_btnSell = FindChildObject("btn_sell").GetComponent<Button>();
		m_txtPriceList = new List<Text>();
		m_txtPriceList.Add(FindChildObject("txt_price_value1").GetComponent<Text>());
		m_txtPriceList.Add(FindChildObject("txt_price_value2").GetComponent<Text>());
		m_txtPriceList.Add(FindChildObject("txt_price_value3").GetComponent<Text>());
		m_txtPriceList.Add(FindChildObject("txt_price_value4").GetComponent<Text>());
		m_txtPriceList.Add(FindChildObject("txt_price_value5").GetComponent<Text>());
		m_txtTimeList = new List<Text>();
		m_txtTimeList.Add(FindChildObject("txt_time_8").GetComponent<Text>());
		m_txtTimeList.Add(FindChildObject("txt_time_7").GetComponent<Text>());
		m_txtTimeList.Add(FindChildObject("txt_time_6").GetComponent<Text>());
		m_txtTimeList.Add(FindChildObject("txt_time_5").GetComponent<Text>());
		m_txtTimeList.Add(FindChildObject("txt_time_4").GetComponent<Text>());
		m_txtTimeList.Add(FindChildObject("txt_time_3").GetComponent<Text>());
		m_txtTimeList.Add(FindChildObject("txt_time_2").GetComponent<Text>());
		m_txtTimeList.Add(FindChildObject("txt_time_1").GetComponent<Text>());
		m_holderXList = new List<GameObject>();
		m_holderXList.Add(FindChildObject("holder_x_9"));
		m_holderXList.Add(FindChildObject("holder_x_8"));
		m_holderXList.Add(FindChildObject("holder_x_7"));
		m_holderXList.Add(FindChildObject("holder_x_6"));
		m_holderXList.Add(FindChildObject("holder_x_5"));
		m_holderXList.Add(FindChildObject("holder_x_4"));
		m_holderXList.Add(FindChildObject("holder_x_3"));
		m_holderXList.Add(FindChildObject("holder_x_2"));
		m_holderXList.Add(FindChildObject("holder_x_1"));
		m_holderYMin = FindChildObject("holder_y_min");
		m_holderYMax = FindChildObject("holder_y_max");
		m_whiteLines = new List<GameObject>();
		AddButtonAction(m_btnCancel, () => {
			SceneManager.Instance.PopScene();
		});
		return RootObject;
	}
	
	public override void Enter(string option, Dictionary<string, object> data) {
        base.Enter(option, data);
		JsonData oilHistoryPrice = (JsonData)data["oilHistoryPrice"];
		// Index 8 is the newest point drawn first, so the chart then covers entries 8 down to 0.
		RefreshData(oilHistoryPrice, 8);
		RootObject.SendMessage("SetParam", new object[]{this
		                                                 , oilHistoryPrice}, SendMessageOptions.DontRequireReceiver);
	}

	public override void Exit() {
		m_anim.SetTrigger("out");
	}

	/// <summary>
	/// Needs at least nine history entries ending at nextUpdateIndex, since the chart reads from
	/// nextUpdateIndex down to nextUpdateIndex - 8.
	/// </summary>
	public void RefreshData(JsonData oilHistoryPriceList, int nextUpdateIndex) {
		int currentPrice = (int)oilHistoryPriceList[nextUpdateIndex]["price"];
		m_txtPrice.text = currentPrice.ToString();
		long playerOil = GameData.Instance.CurrentPlayerData.mPlayerInfo.oil;
		m_txtOil.text = playerOil.ToString();
		// Income is the price of the newest drawn entry times all of the player's oil, computed as
		// a long.
		m_txtIncome.text = (currentPrice * playerOil).ToString();
		int minOilPrice = (int)DataMgr.Instance.GameServerConfig["min_oil_price"];
		int maxOilPrice = (int)DataMgr.Instance.GameServerConfig["max_oil_price"];
		int count = m_txtPriceList.Count;
		// Integer step between axis labels: min 100, max 500 and five labels give a step of 100
		// and labels 100 to 500, but max 502 still gives step 100, so the top label reads 500.
		int diffPrice = (maxOilPrice - minOilPrice) / (count - 1);
		for (int i = 0; i < count; ++i) {
			m_txtPriceList[i].text = (minOilPrice + i * diffPrice).ToString();
		}
		for (int i = 0; i < m_txtTimeList.Count; ++i) {
			// Slot i shows the time of entry nextUpdateIndex - i: with index 8, txt_time_8 shows
			// entry 8 and txt_time_1 shows entry 1.
			DateTime time = Watch.LongToDateTime((long)oilHistoryPriceList[nextUpdateIndex - i]["priceTime"]);
			m_txtTimeList[i].text = string.Format("{0:d2}:{1:d2}", time.Hour, time.Minute);
		}
		float hightestY = m_holderYMin.transform.localPosition.y;
		float lowestY = m_holderYMax.transform.localPosition.y;
		List<Vector2> points = new List<Vector2>();
		int xIndex = 0;
		for (int i = nextUpdateIndex; i > nextUpdateIndex - 9; --i) {
			int price = (int)oilHistoryPriceList[i]["price"];
			// Position of the price within the configured range: 300 with range 100 to 500 gives
			// 0.5; prices outside the range give values below 0 or above 1.
			float percent = (float)(price - minOilPrice) / (float)(maxOilPrice - minOilPrice);
			float x = m_holderXList[xIndex++].transform.localPosition.x;
			// Interpolates from the y of holder_y_min at percent 0 to the y of holder_y_max at
			// percent 1, so 0.5 lands halfway between them.
			float y = hightestY + (lowestY - hightestY) * percent;
			points.Add(new Vector2(x, y));
		}
		// Nine points give eight segments, each drawn from point i to point i + 1.
		for (int i = 0; i < points.Count - 1; ++i) {
			float x1 = points[i].x;
			float y1 = points[i].y;
			float x2 = points[i + 1].x;
			float y2 = points[i + 1].y;
			float dis = Mathf.Sqrt(Mathf.Pow((x2 - x1), 2) + Mathf.Pow((y2 - y1), 2));
			GameObject lineObject = null;
			if (i < m_whiteLines.Count) {
				lineObject = m_whiteLines[i];
				// Rotation is reset because Rotate below adds to the current rotation; without
				// this, reused lines would keep turning on every redraw.
				lineObject.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
			} else {
				lineObject = InstantiatePrefab(m_holderYMax.transform.parent.gameObject, "UI/LootOilField/loot_oil_field_white_line");
				m_whiteLines.Add(lineObject);
			}
			lineObject.transform.localPosition = new Vector3(x1, y1, 0);
			// Stretches the line along x so its length equals the distance between the points,
			// measured against the prefab's own rect width.
			lineObject.transform.localScale = new Vector3(dis / ((RectTransform)lineObject.transform).rect.width, 1, 1);
			// Angle of the segment converted from radians to degrees, plus 180 degrees.
			lineObject.transform.Rotate(0, 0, 180 + 57.29578f * Mathf.Atan2(y2 - y1, x2 - x1));
		}
		AddButtonAction(m_btnSell, () => {
			if (GameData.Instance.CurrentPlayerData.mPlayerInfo.oil <= 0) {
				UIUtils.ShowPrompt(this, "no_oil");
				return;
			}
			// Sells at the price shown when this RefreshData ran; success or error both close the
			// popup and show a prompt.
			HttpClient.SellOil(currentPrice, (JsonData jsonData) => {
				GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
				SceneManager.Instance.PopScene();
				UIUtils.ShowPrompt(null, "sell_success");
			}, (int errorCode) => {
				SceneManager.Instance.PopScene();
				UIUtils.ShowPrompt(null, "sync_oil_error");
			});
		});
	}
}
