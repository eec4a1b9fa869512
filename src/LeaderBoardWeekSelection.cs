// The game's week tab of the contest leaderboard's header: one per contest week, made by
// ContestWeeks while the leaderboard is shown.
using UnityEngine;
using UnityEngine.UI;

namespace ContestTab
{
	/// <summary>
	/// A week tab. Its object is named with the 1-based week number, which
	/// WeekWiseLeaderBoard.moveWeekToCenter reads back when the tab is tapped; the tab's
	/// "UnderLine" child marks the chosen week.
	/// </summary>
	public class LeaderBoardWeekSelection : MonoBehaviour
	{
		public Text weekText;

		/// <summary>
		/// Names the tab after the week's number and shows the contest's name.
		/// </summary>
		public void SetData(week schedule)
		{
			gameObject.name = schedule.Scheduleweek.ToString();
			weekText.text = schedule.contest_name;
		}

		/// <summary>
		/// The tab that comes to the header's centre (its collider enters the header's trigger) is the
		/// leaderboard's current week, as a schedule week cell is the picker's.
		/// </summary>
		void OnTriggerEnter2D(Collider2D coll)
		{
			GameManager.getInstance().leaderBoardCurrentWeek = gameObject;
		}
	}
}
