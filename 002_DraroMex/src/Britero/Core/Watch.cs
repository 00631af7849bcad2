using System;
using UnityEngine;

namespace Britero.Core
{
	/// <summary>
	/// Server clock: the time of the last server reply plus the real time elapsed since.
	/// </summary>
	public class Watch
	{
		static Watch s_instance = null;
		public static Watch Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new Watch();
					s_instance.Reinit((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
				}
				return s_instance;
			}
		}

		private long m_serverTime;
		private float m_reinitTime;

		public void Reinit(long milliseconds)
		{
			m_serverTime = milliseconds;
			m_reinitTime = Time.realtimeSinceStartup;
		}

		// Milliseconds since 1970-01-01 UTC, server time.
		public long TimeStamp
		{
			get { return m_serverTime + (long)((Time.realtimeSinceStartup - m_reinitTime) * 1000); }
		}

		public DateTime Now
		{
			get { return LongToDateTime(TimeStamp); }
		}

		public long GetRemainingTime(long endTimeStamp)
		{
			return Math.Max(0, endTimeStamp - TimeStamp);
		}

		public string GetFormattedTime(long milliseconds)
		{
			long seconds = milliseconds / 1000;
			return string.Format("{0:d2}:{1:d2}:{2:d2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
		}

		// Milliseconds since the epoch as a local time, as PlayerInfo converts server times.
		public static DateTime LongToDateTime(long milliseconds)
		{
			return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddMilliseconds(milliseconds);
		}
	}
}
