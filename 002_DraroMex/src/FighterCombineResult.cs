/*
 * Shows a popup with the fighter that a combine produced. The "fighter" entry of the Enter data
 * gives its portrait, its name and nickname in the rating colour, and a sound chosen by rating.
 * Confirm pops the scene. Exit starts the "out" animation, and DidOut hides the root once that
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Britero;

public class FighterCombineResult : Scene {
    private Image m_imgFighter          = null;
    private Text m_txtFighterName       = null;

    public FighterCombineResult() {
        CacheGroupName = "fighter";
    }

    public override GameObject Create() {

        // Built on the popup canvas rather than the main canvas.
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Fighter/fighter_combine_result");

        m_imgFighter = FindChildObject("img_fighter").GetComponent<Image>();
        m_txtFighterName = FindChildObject("txt_fighter_name").GetComponent<Text>();

        AddButtonAction("btn_confirm", () => {
            SceneManager.Instance.PopScene(false);
        }, true);

        return RootObject;
    }

    /// <summary>
    /// data is indexed without a null check, so callers must pass a dictionary. Without a "fighter"
    /// key, RefreshData gets null and the popup keeps its previous contents.
    /// </summary>
    public override void Enter(string option, Dictionary<string, object> data) {
        base.Enter(option, data);

        // Moves the popup last among its siblings so it draws above them.
        RootObject.transform.SetAsLastSibling();

        Fighter fighter = null;
        if (data.ContainsKey("fighter")) {
            fighter = (Fighter)data["fighter"];
        }
        RefreshData(fighter);
    }

    public override void Exit() {
        m_anim.SetTrigger("out");
    }

    public override void DidIn() {
    }

    public override void DidOut() {
        this.Hide();
    }

    private void RefreshData(Fighter fighter) {
        if (fighter == null) return;

        int rating = (int)fighter.StaticData["rating"];

        // The sound plays before the widgets are filled and depends only on rating.
        AudioManager.Instance.PlaySoundGetFighter(rating);

        m_imgFighter.sprite = UIUtils.GetFighterIconSprite(fighter);
        m_imgFighter.SetNativeSize();

        // Name and nickname share one text, separated by a space.
        m_txtFighterName.text = fighter.GetName() + " " + fighter.GetNickName();
        m_txtFighterName.color = UIUtils.GetRatingColor(rating);
    }
}
