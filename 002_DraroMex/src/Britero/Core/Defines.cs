/*
 * Groups three enums, each declaring only a single zero-valued member.
 */
namespace Britero.Core
{
	public static class Defines
	{
		public enum is_innate_missile { is_innate_no = 0 }
		public enum daily_task_status { TaskStatus_NotAward = 0 }
		public enum award_status { AwardStatus_NotGet = 0 }
	}
}
