/*
 * Builds one reward row for a ranking list. Create instantiates the row prefab under the given
 * parent and caches its three text fields, so it must run before RefreshData, which writes the
 * rank, coin count and cash count as plain integers.
 */
using Britero;
using UnityEngine;
using UnityEngine.UI;

public class BloodWarAwardCell
{

	Text m_txtRanking;
	Text m_txtCoins;
	Text m_txtCash;

	public GameObject ObjectInstance {
		get;
		private set;
	}

	public BloodWarAwardCell ()
	{
	}

	public GameObject Create (Scene scene, GameObject parent)
	{
		ObjectInstance = scene.InstantiatePrefab (parent, "UI/Bloodwar/bloodwar_award_cell");
		m_txtRanking = Scene.FindChildObject (ObjectInstance, "txt_ranking").GetComponent<Text> ();
		m_txtCoins = Scene.FindChildObject (ObjectInstance, "txt_coins").GetComponent<Text> ();
		m_txtCash = Scene.FindChildObject (ObjectInstance, "txt_cash").GetComponent<Text> ();
		return ObjectInstance;
	}

	public void RefreshData (int index, int coins, int cash)
	{
		m_txtRanking.text = index.ToString ();
		m_txtCoins.text = coins.ToString ();
		m_txtCash.text = cash.ToString ();
	}
}
