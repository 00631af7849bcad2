/*
 * Popup for changing the player's nickname. Enter shows a tip naming item type 210027 and how many
 * of it the player holds. Confirm checks the input locally and then sends it to the server. On
 * success it stores the returned player data, closes the popup and shows a success prompt. DidOut
 * frees the "temp" cache group that the scene itself belongs to.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Britero;
using LitJson;

public class RenameScene : Scene
{
	public RenameScene()
	{
		CacheGroupName = "temp";
	}

	InputField m_inputChangeName;
	Text m_txtRenameTip;
	Button m_btnConfirm;
	Button m_btnCancel;

	public override GameObject Create()
	{
		CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/item/item_change_playerid");
		m_inputChangeName = FindChildObject ("input_change_name").GetComponent<InputField>();
		m_txtRenameTip = FindChildObject ("txt_rename_tip").GetComponent<Text>();
		m_btnConfirm = FindChildObject ("btn_confirm").GetComponent<Button>();
		m_btnCancel = FindChildObject ("btn_cancel").GetComponent<Button>();
		AddButtonAction (m_btnConfirm, OnConfirm);
		AddButtonAction (m_btnCancel, () => {
			SceneManager.Instance.PopScene(false);
		});

		return RootObject;
	}


	public override void Enter(string option, Dictionary<string, object> data)
	{
		base.Enter(option, data);

		PlayerItems playerItems = GameData.Instance.MyPlayerData.mPlayerItems;
		Item item = playerItems.GetItemByTypeId ("210027");
		string tipTemplate = TextData.Instance ["rename_tip"];
		m_txtRenameTip.text = string.Format (tipTemplate, GameUtils.GetNameByTypeId ("210027"), item.Count);
	}

	public override void Exit()
	{
		m_anim.SetTrigger("out");
	}

	public override void DidIn()
	{
	}

	public override void DidOut()
	{
		Hide();
		SceneManager.Instance.FreeSceneGroup("temp");
	}

	void OnConfirm()
	{
		// Length counts UTF-16 characters. An empty name, fewer than 2 or more than 7 characters,
		// or the current nickname each stops with a message, and nothing is sent.
		int length = m_inputChangeName.text.Length;
		if(length == 0){
			UIUtils.ShowMessageBox(TextData.Instance["pls_input_nickname"]);
			return;
		}
		if(length < 2 || length > 7) {
			UIUtils.ShowMessageBox(TextData.Instance["nickname_rule"]);
			return;
		}
		if(m_inputChangeName.text == GameData.Instance.MyPlayerData.mPlayerInfo.nickName){
			UIUtils.ShowMessageBox(TextData.Instance["rename_current_name_error"]);
			return;
		}

		HttpManager.SuccessHandler successHandler = delegate(JsonData data) {
			GameData.Instance.CurrentPlayerData.UpdateAll(data);
			// The prompt is shown after the pop so it appears on the scene that is now current.
			SceneManager.Instance.PopScene(true);
			UIUtils.ShowPromptMessage(SceneManager.Instance.CurrentScene, TextData.Instance["change_nickname_success"]);
		};

		HttpManager.FailHandler failHandler = delegate(int errorCode){
			// Code 2001 means the name is taken, and 5002 shows a fixed message that the name is
			// banned. Any other code shows nothing here.
			if(errorCode == 2001){
 				UIUtils.ShowMessageBox(TextData.Instance["nickname_is_used"]);
			}
			else if(errorCode == 5002){
				UIUtils.ShowMessageBox("长官，该名称已被禁用。");
			}
		};
		HttpClient.updatePlayerInfoNickName (m_inputChangeName.text, successHandler, failHandler);

	}
}
