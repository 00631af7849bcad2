/*
 * A per-frame countdown on a text component. While the next pvp score time is in the future it
 * shows the remaining minutes and seconds. Once that time passes, it requests fresh pvp info,
 * stores it, and asks the ranking panel registered through SetCallback to redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using Britero.Core;

public class ArenaRefreshTimeUpdate : MonoBehaviour
{
	private Text m_strRefreshTime;
	private ArenaRankingPan m_arenaRankingPan;
	/// <summary>
	/// Keeps Update from starting a second request while one is pending. It is cleared on both
	/// success and error.
	/// </summary>
	private bool isWaitingForResponse;

	// Use this for initialization
	void Start ()
	{
		m_strRefreshTime = gameObject.GetComponent<Text> ();
	}

	void Update ()
	{
		PlayerInfo playerInfo = GameData.Instance.MyPlayerData.mPlayerInfo;
		if (playerInfo.nextPvpScoreGetTime > Watch.Instance.Now) {
			RefreshData ();
		} else if (isWaitingForResponse == false) {
			isWaitingForResponse = true;
			HttpClient.GetPvpInfo ((LitJson.JsonData jsonData) => {
				isWaitingForResponse = false;
				GameData.Instance.MyPlayerData.UpdateAll (jsonData);
				if (m_arenaRankingPan != null) {
					m_arenaRankingPan.RefreshData ();
				}
			}, (int errorCode) => {
				isWaitingForResponse = false;
			});
		}
	}

	public void SetCallback(ArenaRankingPan arenaRankingPan)
	{
		m_arenaRankingPan = arenaRankingPan;
	}

	private void RefreshData ()
	{
		PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
		System.TimeSpan offsetTime = playerInfo.nextPvpScoreGetTime - Watch.Instance.Now;
		// Only the Minutes and Seconds parts are shown, so a gap of 1:05:09 displays as "05:09".
		m_strRefreshTime.text = string.Format ("{0:d2}:{1:d2}", offsetTime.Minutes, offsetTime.Seconds);
	}
}
