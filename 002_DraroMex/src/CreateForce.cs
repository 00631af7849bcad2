/*
 * Runs a popup that asks the player for a force name and creates the player on the server with it.
 * Create builds the popup from a prefab and binds the random-name and confirm buttons. Enter fills
 * the field with a random name when it is empty. OnConfirm checks the length and sends the
 * request; on success it stores the returned player data, records the player id and pops the
 * scene. Exit starts the "out" animation, and DidOut hides the popup and frees the cache group set
 * in the constructor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using Britero;

public class CreateForce: Scene
{
    public CreateForce()
    {
        // Cached under "temp", the same group DidOut frees.
        CacheGroupName = "temp";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Home/createForce");

		m_inputName = FindChildObject("input_name").GetComponent<InputField>();

		AddButtonAction("btn_random", delegate () { 
            m_inputName.text = UIUtils.GetRandomForceName();
        });
		AddButtonAction("btn_confirm", OnConfirm);

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // Only an empty field gets a random name, so text already in the field is kept on
        // re-entry.
        if (m_inputName.text == string.Empty)
            m_inputName.text = UIUtils.GetRandomForceName();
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

        // Releases the "temp" group this scene was cached in.
        SceneManager.Instance.FreeSceneGroup("temp");
    }

    private InputField m_inputName;

    private void OnConfirm()
    {
        int length = m_inputName.text.Length;
        // Text.Length counts UTF-16 chars, and 2 to 7 is accepted inclusive: "ab" passes, while
        // one char or eight chars bring up the rule message and send nothing.
        if (length < 2 || length > 7)
        {
            UIUtils.ShowMessageBox(TextData.Instance["nickname_rule"], "OK");
            return;
        }

		HttpManager.SuccessHandler successHandler = delegate(LitJson.JsonData data) {
            GameData.Instance.CurrentPlayerData.UpdateAll(data); 
            // The id is read after UpdateAll, so it comes from the data just returned.
            HttpManager.Instance.PlayerId = GameData.Instance.CurrentPlayerData.mPlayerInfo.id;
            SceneManager.Instance.PopScene();
        };

        HttpManager.FailHandler failHandler = delegate(int errorCode)
        {
            // Only these two codes show a box here.
            if (errorCode == 2001)
            {
                UIUtils.ShowMessageBox(TextData.Instance["nickname_is_used"], "OK");
            }
			else if (errorCode == 5002)
			{
				UIUtils.ShowMessageBox("长官，该名称已被禁用。", "OK");
			}
        };

		// Handlers run when the response arrives; the name sent is the field text at click time.
		HttpClient.createPlayer(Game.Instance.ucUser.UIDString, m_inputName.text, "15001", successHandler, failHandler);
    }
}
