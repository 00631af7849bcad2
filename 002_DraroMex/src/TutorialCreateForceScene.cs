/*
 * Tutorial step where the player names their force and the account is created on the server. An
 * empty name field is filled with a random name, which the random button can reroll. On confirm,
 * the name length is checked, and the user ID, the name and the fighter key from the picker are
 * sent to the server. On success, the player data is updated, this scene is popped, and the flow
 * goes either to the first tutorial battle or straight to HomeScene.
 */
using Britero;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class TutorialCreateForceScene : Britero.Scene
{
    private InputField m_inputName;
    private Button m_btnRandom;
    private Button m_btnConfirm;

    public TutorialCreateForceScene()
    {
        CacheGroupName = "toturial";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Tutorial/tutorial_create_force");
        m_inputName = FindChildObject("input_name").GetComponent<InputField>();
        m_btnRandom = FindChildObject("btn_random").GetComponent<Button>();
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();

        AddButtonAction(m_btnRandom, delegate()
            {
                m_inputName.text = UIUtils.GetRandomForceName();
            });

        return RootObject;
    }

    override public void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // data must be non-null and hold this key as a string, or the lookup or the cast throws.
        var selectedFighterKey = (string)data["selected_fighter_key"];

        // Text that is already there is kept when the scene is entered again, so only an empty
        // field gets a new random name.
        if (m_inputName.text == string.Empty)
        {
            m_inputName.text = UIUtils.GetRandomForceName();
        }

        // Bound here in Enter rather than in Create, because the handler captures
        // selectedFighterKey from this entry's data.
        AddButtonAction("btn_confirm", delegate()
            {
                int length = m_inputName.text.Length;
                // Accepts 2 to 7 characters inclusive: "ab" passes, while a name of one or eight
                // characters shows the naming-rule message.
                if (length < 2 || length > 7)
                {
                    UIUtils.ShowMessageBox(TextData.Instance["nickname_rule"]);
                    return;
                }

                HttpClient.createPlayer(Game.Instance.ucUser.UIDString, m_inputName.text, selectedFighterKey,
                    delegate(JsonData jsonData)
                    {
                        GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                        // PlayerId is read from the freshly updated player info, so UpdateAll must
                        // run first.
                        HttpManager.Instance.PlayerId = GameData.Instance.CurrentPlayerData.mPlayerInfo.id;

                        SceneManager.Instance.PopScene(false);

                        SuperSDKTools.SubmitData(true);
                        // With the tutorial enabled, the flow moves to the black screen that leads
                        // into the first battle. Otherwise it goes back and loads HomeScene
                        // directly.
                        if (Config.ENABLE_TUTORIAL)
                        {
                            SceneManager.Instance.ChangeToScene("TutorialBlackScreen1Scene", "anim=none");
                        }
                        else
                        {
                            SceneManager.Instance.GoBack();
                            SceneManager.Instance.ChangeToScene("HomeScene");
                        }
                    },
                    delegate(int errorCode)
                    {
                        // Only codes 2001 and 5002 show a message. Any other code shows nothing
                        // here, and the scene stays open for another try.
                        if (errorCode == 2001)
                        {
                            UIUtils.ShowMessageBox(TextData.Instance["nickname_is_used"]);
                        }
                        else if (errorCode == 5002)
                        {
                            UIUtils.ShowMessageBox("长官，该名称已被禁用。");
                        }
                    });
            });
    }
}
