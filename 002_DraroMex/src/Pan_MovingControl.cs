/*
 * Sets the "IsDisplay_Pan_Logon_1" bool on the assigned Animator to false or true;
 * Ani_SettingPanel must be assigned.
 */
using UnityEngine;

public class Pan_MovingControl : MonoBehaviour
{
	public Animator Ani_SettingPanel;

	void Start ()
	{
	}

	public void HideSettingPanel ()
	{
		Ani_SettingPanel.SetBool ( "IsDisplay_Pan_Logon_1", false );
	}

	public void DisplaySettingPanel ()
	{
		Ani_SettingPanel.SetBool ( "IsDisplay_Pan_Logon_1", true );
	}
}
