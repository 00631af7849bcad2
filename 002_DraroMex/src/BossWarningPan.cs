/*
 * Wraps the boss warning effect. Create instantiates the prompt prefab under a parent and keeps
 * its Animator, and RefreshData, which needs Create first, hides the effect and runs a callback
 * when its animation-end event fires.
 */
using UnityEngine;
using UnityEngine.Events;

public class BossWarningPan
{
    public GameObject ObjectInstance
    {
        get;
        private set;
    }

    Animator m_animator;

    #region public method

    public GameObject Create(Britero.Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Campaign/campaign_boss_prompt_effect", true);
        m_animator = ObjectInstance.GetComponent<Animator>();
        return ObjectInstance;
    }

    public void RefreshData(UnityAction action)
    {
        var eventController = ObjectInstance.GetComponent<UIEventController>();
        // Handlers add up, so each call to RefreshData attaches another hide-and-callback to the
        // same event.
        eventController.AnimEndEvent += delegate
        {
            ObjectInstance.SetActive(false);
            action();
        };
    }

    #endregion
}
