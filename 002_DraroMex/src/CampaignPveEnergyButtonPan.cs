/*
 * Wraps a selectable chapter energy reward button. Create instantiates the prefab and caches its
 * image, button and two labels. RefreshData shows the already-collected label when isNotReward is
 * false and binds the click action, and SetSelected swaps the colour scheme.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class CampaignPveEnergyButtonPan{
    public GameObject ObjectInstance { get; private set; }
    Image m_imgCell;
    Button m_btnCell;
    Text m_strChapterPveEnergyInfo;
    Text m_strAlreadyGet;
    /// <summary>
    /// Both backgrounds are about 70% opaque (alpha 180/255). A selected button uses the white
    /// background with black text; an unselected one uses the black background with white text.
    /// </summary>
    static readonly Color defaultWhite = new Color(1f,1f,1f,180f/255f);
    static readonly Color defaultBlack = new Color(0f,0f,0f,180f/255f);

    public GameObject Create(Britero.Scene scene, GameObject parent){
        ObjectInstance = scene.InstantiatePrefab(
            parent,
            "UI/Campaign/campaign_pve_energy_button",
            true);
        
        m_imgCell = ObjectInstance.GetComponent<Image>();
        m_btnCell = ObjectInstance.GetComponent<Button>();
        m_strChapterPveEnergyInfo = Britero.Scene.FindChildObject (ObjectInstance, "str_chapter_pve_energy_info").GetComponent<Text>();
        m_strAlreadyGet = Britero.Scene.FindChildObject (ObjectInstance, "str_already_get").GetComponent<Text>();

        return ObjectInstance;
    }

    public void RefreshData(bool isNotReward, UnityEngine.Events.UnityAction action){
        m_strAlreadyGet.gameObject.SetActive(!isNotReward);
        Britero.Scene.AddButtonAction(m_btnCell, action, true);
    }

    public void SetSelected (bool isSelected)
    {
        if (isSelected) {
            m_imgCell.color = defaultWhite;
            m_strChapterPveEnergyInfo.color = Color.black;
            m_strAlreadyGet.color = Color.black;
        } else {
            m_imgCell.color = defaultBlack;
            m_strChapterPveEnergyInfo.color = Color.white;
            m_strAlreadyGet.color = Color.white;
        }
    }
}
