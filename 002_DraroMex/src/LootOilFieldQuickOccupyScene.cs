/*
 * Popup scene that offers three oil field types as selectable buttons and returns the chosen type
 * to the caller through a callback. Create builds the popup once, wires the cancel button, and
 * starts with an empty button list and no selection (-1). Each Enter clears any earlier selection
 * and reads the current filter and callback from the data dictionary. It then reuses or creates
 * three LootOilFieldButtonPan instances laid out side by side and rewires their click handlers and
 * the confirm button. Confirm will not close the popup until a type is picked; it then pops the
 * scene and passes the type to the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Britero;
using Britero.Core;
using LitJson;

public class LootOilFieldQuickOccupyScene : Britero.Scene
{
    private GameObject m_holderOilFieldButton;
    private Button m_btnCancel;
    private Button m_btnConfirm;

    private LootOilFieldButtonPan m_selectedLootOilFieldButtonPan;
    private int m_currentType;

    private List<LootOilFieldButtonPan> m_lootOilFieldButtonPanList;

    public LootOilFieldQuickOccupyScene()
    {
        CacheGroupName = "lootOilField";
    }

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/LootOilField/loot_oil_field_quick_occupy");

        m_holderOilFieldButton = FindChildObject("holder_oil_field_button");
        m_btnCancel = FindChildObject("btn_cancel").GetComponent<Button>();
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();

        // Cancel closes the popup without invoking any callback.
        AddButtonAction(m_btnCancel, () =>
            {
                Britero.SceneManager.Instance.PopScene(false);
            });

        m_lootOilFieldButtonPanList = new List<LootOilFieldButtonPan>();
        // -1 means no type is selected; the confirm handler checks for it.
        m_currentType = -1;
        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);

        // Fields survive between Enter calls on the same instance, so a selection left from the
        // previous visit is cleared here. Otherwise an old button would stay highlighted and
        // confirm would send a stale type.
        if (m_selectedLootOilFieldButtonPan != null)
        {
            m_selectedLootOilFieldButtonPan.SetSelected(false);
            m_selectedLootOilFieldButtonPan = null;
            m_currentType = -1;
        }

        // data must contain both keys with these types; a missing key throws KeyNotFoundException
        // and a wrong type throws InvalidCastException.
        LootOilFieldHomePageScene.FilterType filterType = (LootOilFieldHomePageScene.FilterType)data["currentFilter"];
        LootOilFieldHomePageScene.OnQuickOccupy callback = (LootOilFieldHomePageScene.OnQuickOccupy)data["callback"];

        // The Advanced filter shifts the offered types up by one: types 0–2 normally, 1–3 for
        // Advanced.
        int offsetType = 0;
        if (filterType == LootOilFieldHomePageScene.FilterType.Advanced)
        {
            offsetType = 1;
        }
        for (int i = offsetType; i < offsetType + 3; i++)
        {
            LootOilFieldButtonPan lootOilFieldButtonPan;
            // Pans are stored by slot (i - offsetType, 0 to 2), not by type. The first Enter
            // creates them and later Enters reuse them and only refresh their type.
            if (i - offsetType >= m_lootOilFieldButtonPanList.Count)
            {
                lootOilFieldButtonPan = new LootOilFieldButtonPan();
                GameObject buttonPanInstance = lootOilFieldButtonPan.Create(this, m_holderOilFieldButton.transform.parent.gameObject);
                // Each new pan is parented beside the holder and placed one holder width to the
                // right of the previous one. With holder x = -200 and width 150, the slots land at
                // -200, -50 and 100.
                buttonPanInstance.transform.localPosition = new Vector3(m_holderOilFieldButton.transform.localPosition.x + (i - offsetType) * ((RectTransform)m_holderOilFieldButton.transform).rect.width,
                    m_holderOilFieldButton.transform.localPosition.y, 0);
                m_lootOilFieldButtonPanList.Add(lootOilFieldButtonPan);
            }
            else
            {
                lootOilFieldButtonPan = m_lootOilFieldButtonPanList[i - offsetType];
            }

            // A for-loop variable is shared across iterations, so without this copy every click
            // handler would see the final i (offsetType + 3).
            int index = i;
            lootOilFieldButtonPan.RefreshDataByType(i,
                () =>
                {
                    // Clicking the selected pan again does nothing; otherwise the previous pan is
                    // deselected first, so at most one pan looks selected.
                    if (m_selectedLootOilFieldButtonPan == lootOilFieldButtonPan)
                    {
                        return;
                    }
                    if (m_selectedLootOilFieldButtonPan != null)
                    {
                        m_selectedLootOilFieldButtonPan.SetSelected(false);
                    }
                    m_selectedLootOilFieldButtonPan = lootOilFieldButtonPan;
                    m_selectedLootOilFieldButtonPan.SetSelected(true);
                    m_currentType = index;
                });
        }

        // Rewired on every Enter so the handler captures this visit's callback.
        AddButtonAction(m_btnConfirm,
            () =>
            {
                if (m_currentType == -1)
                {
                    UIUtils.ShowPrompt(this, "please_select_oil_field_type");
                    return;
                }

                // The popup is popped before the callback runs.
                Britero.SceneManager.Instance.PopScene(false);
                callback(m_currentType);
            });
    }

    public override void Exit()
    {
        // Exit only fires the "out" animation trigger.
        m_anim.SetTrigger("out");
    }
}
