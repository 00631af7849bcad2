namespace Britero.Core
{
	/// <summary>
	/// The player's tutorial progress: the checkpoint (playerInfo.clientFlag) against the steps of tutorial_data.
	/// </summary>
	public class TutorialManager
	{
		static TutorialManager s_instance = null;
		public static TutorialManager Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new TutorialManager();
				}
				return s_instance;
			}
		}

		private int m_checkPoint;

		public void Init()
		{
			m_checkPoint = GameData.Instance.MyPlayerData.mPlayerInfo.tutorialCheckPoint;
		}

		public bool IsFinish()
		{
			return m_checkPoint >= DataMgr.Instance.TutorialData.Count;
		}
	}
}
