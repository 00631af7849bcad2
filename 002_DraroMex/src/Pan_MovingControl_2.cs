/*
 * Sets the "IsDisplay_Pan_Logon_2" bool on the assigned Animator to false or true;
 * Ani_SettingPanel must be assigned.
 */
using UnityEngine;

public class Pan_MovingControl_2 : MonoBehaviour
{
	public Animator Ani_SettingPanel;

	void Start ()
	{
	}

	public void HideSettingPanel_2 ()
	{
		Ani_SettingPanel.SetBool ( "IsDisplay_Pan_Logon_2", false );
	}

	public void DisplaySettingPanel_2 ()
	{
		Ani_SettingPanel.SetBool ( "IsDisplay_Pan_Logon_2", true );
	}
}
