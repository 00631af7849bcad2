/*
 * Empty missile slot cell. Create instantiates the prefab and caches its button, label and prompt
 * effect. RefreshData sets the label and click behavior, and the two setters toggle the whole cell
 * or its prompt effect. RefreshData always hides the prompt effect, so SetRedDotActive must run
 * after it to show one.
 */
using Britero;
using Britero.Core;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MissileCellEmptyPan 
{
    private Button m_btnMissile;
    private Text m_txtAddMissile;

    private GameObject m_imgPromptEffect;

	public GameObject ObjectInstance { get; private set; }

	public GameObject Create(Scene scene, GameObject parent)
	{
		ObjectInstance = scene.InstantiatePrefab (parent, "UI/Missile/missile_cell_empty");

		m_btnMissile = Scene.FindChildObject (ObjectInstance, "btn_missile").GetComponent<Button> ();
		m_txtAddMissile = Scene.FindChildObject (ObjectInstance, "txt_add_missile").GetComponent<Text> ();

        m_imgPromptEffect = Scene.FindChildObject(ObjectInstance, "img_prompt_effect");

		return ObjectInstance;
	}

    public void RefreshData(bool isActive, string text = null, UnityAction action = null)
    {
        // The action is attached only when one is given and the player's own data is in use.
        // Otherwise all listeners are removed and clicking does nothing.
        if (action != null && GameData.Instance.IsUseMyPlayerData())
        {
            Scene.AddButtonAction(m_btnMissile,action);    
        }
        else
        {
            m_btnMissile.onClick.RemoveAllListeners();
        }
        // A null text falls back to the localized "add_missile" label.
        if (text != null)
        {
             m_txtAddMissile.text = text;
        }
        else
        {
           m_txtAddMissile.text = TextData.Instance["add_missile"];
        }
        
        // isActive shows or hides only the label; SetActive toggles the whole cell.
        m_txtAddMissile.gameObject.SetActive(isActive);
        m_imgPromptEffect.SetActive(false);
    }

    public void SetActive(bool isActive)
    {
        ObjectInstance.SetActive(isActive);
    }

    public void SetRedDotActive(bool isActive)
    {
        m_imgPromptEffect.SetActive(isActive);
    }
}
