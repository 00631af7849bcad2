/*
 * Drives one tutorial dialog bubble. Init fills the avatar and text from a positional parameter
 * array, plays or skips the in animation, and binds the whole bubble as a button. A click stores
 * the callback and then either triggers the Out animation or finishes at once. Finishing runs the
 * stored callback and destroys the bubble, so the callback runs only after a click.
 */
using Britero;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialogUpdate : MonoBehaviour
{
    private UnityEngine.Events.UnityAction m_action;

    /// <summary>
    /// param layout: 0 callback, 1 dialog text, 2 avatar key, 3 anchor, 4 in-animation flag, 5
    /// out-animation flag. Anchor 0 shows the first avatar image, 1 the second, and any other value
    /// neither. The flags count only when equal to 1.
    /// </summary>
    public void Init(object[] param)
    {
        var action = (UnityEngine.Events.UnityAction)param[0];
        var avatorKey = (string)param[2];
        var content = (string)param[1];
        var anchorType = (int)param[3];
        var inAnimation = (int)param[4];
        var isPlayOut = (int)param[5];

        Image imgAvater1 = Scene.FindChildObject(gameObject, "img_npc_avatar").GetComponent<Image>();
        Image imgAvater2 = Scene.FindChildObject(gameObject, "img_npc_avatar2").GetComponent<Image>();
        imgAvater1.gameObject.SetActive(anchorType == 0);
        imgAvater2.gameObject.SetActive(anchorType == 1);

        imgAvater1.sprite = UIUtils.GetAvaterSprite(avatorKey);
        imgAvater2.sprite = UIUtils.GetAvaterSprite(avatorKey);

        Text text = Scene.FindChildObject(gameObject, "txt_dialog").GetComponent<Text>();
        text.text = content;

        Button btn = gameObject.GetComponent<Button>();
        Scene.AddButtonAction(btn, delegate()
        {
            m_action = action;

            Out(isPlayOut == 1);
        });

        In(inAnimation == 1);
    }

    /// <summary>
    /// Without animation, the animator jumps straight to the default in state. With animation, the
    /// animator is left on its entry state.
    /// </summary>
    private void In(bool playAnimation)
    {
        Animator animator = gameObject.GetComponent<Animator>();
        if (!playAnimation)
        {
            animator.Play("Pan_teaching_board_default_in");
        }
    }

    /// <summary>
    /// With animation, OnAnimationEnd has to be reached from the animation after the Out trigger.
    /// Without it, OnAnimationEnd is called directly.
    /// </summary>
    private void Out(bool playAnimation)
    {
        if (playAnimation)
        {
            Animator animator = gameObject.GetComponent<Animator>();
            animator.SetTrigger("Out");
        }
        else
        {
            OnAnimationEnd();
        }
    }

    void OnAnimationEnd()
    {
        if (m_action != null)
        {
            m_action();
        }

        Destroy(gameObject);
    }
}
