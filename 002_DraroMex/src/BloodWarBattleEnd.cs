/*
 * Pops up the result of a blood war battle. Create caches the level and star labels and the
 * confirm button, and Enter fills the labels from the battleCurrentLevel and scoreCurrent values
 * in data.
 */
using System.Collections.Generic;
using Britero;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;

public class BloodWarBattleEnd : Scene
{
    private Text m_txtLevelNumber;
    private Text m_txtStarNumber;
    private Button m_btnConfirm;

    public BloodWarBattleEnd()
    {
        CacheGroupName = "bloodwar";
    }

    // 创建
    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/Bloodwar/bloodwar_battle_end");

        m_txtLevelNumber = FindChildObject("txt_level_number").GetComponent<Text>();
        m_txtStarNumber = FindChildObject("txt_star_number").GetComponent<Text>();
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
        return RootObject;
    }

    // 进入时 返回时
    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        // Both values are unboxed as int, so data must hold them as boxed ints and not as any
        // other numeric type.
        m_txtLevelNumber.text = ((int)data["battleCurrentLevel"]).ToString();
        m_txtStarNumber.text = ((int)data["scoreCurrent"]).ToString();

        AddButtonAction(m_btnConfirm, () =>
        {
            // Confirm only closes this popup.
            Britero.SceneManager.Instance.PopScene(false);
        }, true);
    }

    // 退出时
    public override void Exit()
    {
        // Exit only starts the out animation.
        m_anim.SetTrigger("out");
    }
}
