/*
 * Shows the new-server registration reward page. It has a header that names and pictures a
 * featured fighter, and a scrolling DynamicList of the remaining rewards. Enter rebuilds
 * everything through FillAwardList and Exit unloads the list. CreateAwardCell is registered to
 * build each row as an ActivityNewServerAwardCell. userRegisterAwardStatus is used as the number
 * of rewards already taken from the front of the list.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using LitJson;
using System.Collections.Generic;

public class ActivityNewServerAward : IGameActivityPage {
	public GameObject RootObj { get; private set; }
	private Scene m_scene;
	private ScrollRect m_scrollRect;
	private Text m_txtNewServerAwardFighter;
	private Image m_imgFighterShadow;
	private Image m_imgFighter;

	DynamicList m_contentList = new DynamicList();

	public void Create(GameObject rootObj, Scene scene) {
		RootObj = rootObj;
		m_scene = scene;
		m_scrollRect = Scene.FindChildObject(rootObj, "scroll_view").GetComponent<ScrollRect>();
		m_txtNewServerAwardFighter = Scene.FindChildObject(rootObj, "txt_new_server_award_fighter").GetComponent<Text>();
		m_imgFighterShadow = Scene.FindChildObject(rootObj, "img_fighter_shadow").GetComponent<Image>();
		m_imgFighter = Scene.FindChildObject(rootObj, "img_fighter").GetComponent<Image>();

		GameObject _pan_down_icon_top = Scene.FindChildObject(rootObj, "_pan_down_icon_top");
		GameObject _pan_down_icon_down = Scene.FindChildObject(rootObj, "_pan_down_icon_down");
		m_contentList.SetScrollRect(m_scrollRect);
		m_contentList.ValueChangedFunc = (data) => {
			RectTransform contaner = m_scrollRect.content;
			RectTransform rect = m_scrollRect.transform as RectTransform;
			// When the content fits inside the viewport, both arrows are hidden because there is
			// nothing to scroll. Otherwise they follow the normalized y position, as on the
			// level-up page.
			if (contaner.rect.height <= rect.rect.height) {
				_pan_down_icon_top.SetActive(false);
				_pan_down_icon_down.SetActive(false);
			}
			else {
				_pan_down_icon_top.SetActive(data.y < 0.999);
				_pan_down_icon_down.SetActive(data.y > 0.001);
			}
		};
	}

	public void RefreshData() {
		FillAwardList();
	}

	public void Enter() {
		RefreshData();
	}

	public void Exit() {
		m_contentList.UnloadList();
	}

	public void Show() {
		RootObj.SetActive(true);
	}

	public void Hide() {
		RootObj.SetActive(false);
	}

	GameObject CreateAwardCell(GameObject parent, DynamicListCell cell) {
		ActUserRegisterBonusData awardItem = cell.cellData as ActUserRegisterBonusData;
		float x = cell.x;
		float y = cell.y;

		ActivityNewServerAwardCell awardCell = new ActivityNewServerAwardCell();
		GameObject obj = awardCell.Create(m_scene, parent);
		awardCell.Refresh(awardItem);
		RectTransform selfTransform = obj.GetComponent<RectTransform>();
		selfTransform.localPosition = new Vector3(x, y, 0);

		return obj;
	}

	void FillAwardList() {
		List<ActUserRegisterBonusData> mDataList = GameData.Instance.MyPlayerData.mPlayerActivity.userRegisterBonusDataList;

		string strNewServerAwardFighter = TextData.Instance["newserver_award_fighter"];
		// The featured fighter is the first bonus of the entry at index 6, so the list needs at
		// least seven entries.
		string bonusFighter = mDataList[6].bonusIds[0];
		m_txtNewServerAwardFighter.text = string.Format(strNewServerAwardFighter, GameUtils.GetNameByTypeId(bonusFighter));
		// The same fighter sprite is used for both the image and its shadow layer.
		m_imgFighter.sprite = UIUtils.GetFighterIconSprite(bonusFighter);
		m_imgFighterShadow.sprite = UIUtils.GetFighterIconSprite(bonusFighter);

		m_contentList.UnloadList();
		m_contentList.CreateCellUIFunc = CreateAwardCell;

		int id = GameData.Instance.MyPlayerData.mPlayerActivity.userRegisterAwardStatus;

		float parentWidth = m_scrollRect.content.rect.width;
		float height = 0;
		Rect rect = ActivityNewServerAwardCell.GetCellRect();
		float width = rect.width;
		float cellHeight = rect.height;
		// Example: 7 rewards with a status of 2 give 5 rows, starting from mDataList[2]. A status
		// equal to the count gives no rows and zero height.
		int endIndex = mDataList.Count - id;
		height = endIndex * (cellHeight + 15);

		float x = (parentWidth - width) / 2;

		// The first row's centre sits half a cell below the top of the content, and each later row
		// moves down by cellHeight + 15. The x term simplifies to 0, which centres the rows
		// horizontally.
		float curY = height - cellHeight;
		for (int i = 0; i < endIndex; i++) {
			m_contentList.AddCell(mDataList[i + id], width / 2 + x - parentWidth / 2, cellHeight / 2 + curY - height, width, cellHeight);
			curY -= cellHeight;
			curY -= 15;
		}

		// The content height is set to the full stack of rows, while its width is kept.
		m_contentList.EndFillList(new Vector2(m_scrollRect.content.sizeDelta.x, height));
	}

}
