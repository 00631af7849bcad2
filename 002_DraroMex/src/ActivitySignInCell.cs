/*
 * Builds a sign-in reward icon from its prefab. Refresh shows the VIP doubling label for a
 * positive VIP level and the received marker when the reward was already claimed.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero;
using LitJson;
public class ActivitySignInCell {
	private Image					m_imgVipBg;
	private Text					m_txtVipDouble;
	private Image					m_imgGetBg;
	private Text					m_strAlreadyGet;
		
	public GameObject Create(Britero.Scene scene, GameObject parent) {
		GameObject root = scene.InstantiatePrefab(parent, "UI/activity/activity_vip_get_icon");
		
		m_imgVipBg = Scene.FindChildObject(root, "img_vip_bg").GetComponent<Image>();
		m_txtVipDouble = Scene.FindChildObject(root, "txt_vip_double").GetComponent<Text>();
		m_imgGetBg =  Scene.FindChildObject(root, "img_get_bg").GetComponent<Image>();
		m_strAlreadyGet = Scene.FindChildObject(root, "str_already_receive_award").GetComponent<Text>();
		
		return root;
	}
	
	public void Refresh(bool isAlreadyGet, int vipLevel) {
		// A VIP level of zero or below hides both the VIP background and its text.
		if (vipLevel > 0) {
			m_txtVipDouble.text = string.Format(TextData.Instance["vip_xx_double"], vipLevel);
		} else {
			m_imgVipBg.gameObject.SetActive(false);
			m_txtVipDouble.gameObject.SetActive(false);
		}
		
		// Refresh only hides the received marker; it does not switch it back on.
		if (!isAlreadyGet) {
			m_imgGetBg.gameObject.SetActive(false);
			m_strAlreadyGet.gameObject.SetActive(false);
		}
	}
}
