/*
 * Shows the level-up reward list as a scrolling DynamicList. Enter rebuilds the list and Exit
 * unloads it, and CreateAwardCell is registered to build each row as an ActivityLevelUpAwardCell.
 * Rewards whose needLevel is at or below the player's levelUpAwardStatus are left out. The rest
 * are stacked top to bottom with 15 units between rows.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Britero;
using LitJson;

public class ActivityLevelUpAward : IGameActivityPage {
	public GameObject RootObj { get; private set; }
	private Scene m_scene;
	private ScrollRect m_scrollRect;
	DynamicList m_contentList = new DynamicList();

	public void Create(GameObject rootObj, Scene scene) {
		RootObj = rootObj;
		m_scene = scene;
		m_scrollRect = Scene.FindChildObject(rootObj, "scroll_view").GetComponent<ScrollRect>();

		GameObject _pan_down_icon_top = Scene.FindChildObject(rootObj, "_pan_down_icon_top");
		GameObject _pan_down_icon_down = Scene.FindChildObject(rootObj, "_pan_down_icon_down");
		m_contentList.SetScrollRect(m_scrollRect);
		// Normalized y is 1 at the top and 0 at the bottom. The top arrow shows unless the list is
		// scrolled to the top, and the bottom arrow shows unless it is at the bottom.
		m_contentList.ValueChangedFunc = (data) => {
			_pan_down_icon_top.SetActive(data.y < 0.999);
			_pan_down_icon_down.SetActive(data.y > 0.001);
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
		// cellData is the ActLevelUpBonusData passed to AddCell in FillAwardList, and cell.x and
		// cell.y are the centre computed there.
		ActLevelUpBonusData awardItem = cell.cellData as ActLevelUpBonusData;
		float x = cell.x;
		float y = cell.y;

		ActivityLevelUpAwardCell awardCell = new ActivityLevelUpAwardCell();
		GameObject obj = awardCell.Create(m_scene, parent);
		awardCell.Refresh(awardItem);
		RectTransform selfTransform = obj.GetComponent<RectTransform>();
		selfTransform.localPosition = new Vector3(x, y, 0);

		return obj;
	}

	void FillAwardList() {
		m_contentList.UnloadList();
		m_contentList.CreateCellUIFunc = CreateAwardCell;

		PlayerActivity myActivity = GameData.Instance.MyPlayerData.mPlayerActivity;
		int id = myActivity.levelUpAwardStatus;
		List<ActLevelUpBonusData> mDataList = myActivity.levelUpBonusDataList;


		// hide counts the entries already reached, and the loop below skips the first hide
		// entries. This relies on the list being ordered by needLevel.
		int hide = 0;
		for (int i = 0; i < mDataList.Count; i++) {
			ActLevelUpBonusData item = mDataList[i];
			if (item.needLevel <= id) {
				hide++;
			}
		}

		float parentWidth = m_scrollRect.content.rect.width;
		float height = 0;
		Rect rect = ActivityNewServerAwardCell.GetCellRect();
		float width = rect.width;
		float cellHeight = rect.height;
		int endIndex = mDataList.Count - hide;
		// Example: 3 rows of height 100 give a height of 345, and the rows are centred at y -50,
		// -165 and -280. The x expression always simplifies to 0, so rows are centred
		// horizontally.
		height = endIndex * (cellHeight + 15);

		float x = (parentWidth - width) / 2;

		float curY = height - cellHeight;
		for (int i = 0; i < endIndex; i++) {
			m_contentList.AddCell(mDataList[i + hide], width/2 + x - parentWidth / 2, cellHeight/2 + curY - height, width, cellHeight);
			curY -= cellHeight;
			curY -= 15;
		}

		m_contentList.EndFillList(new Vector2(m_scrollRect.content.sizeDelta.x, height));
	}
}
