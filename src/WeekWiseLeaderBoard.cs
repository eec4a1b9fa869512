/*
 * Selects which contest week the leaderboard shows. Start picks the running week, or the last week
 * when no contest runs, and a tapped week tab is centred, underlined and selected. The stored tab
 * index prevents a refetch of the week already selected.
 */
using UnityEngine;
using SendBird;
using frame8.ScrollRectItemsAdapter.GridExample;
using UnityEngine.UI;
using frame8.ScrollRectItemsAdapter.Basic;

/// <summary>
/// Leaderboard tab strip for contest weeks. Picking a week stores its contest id in PlayerPrefs and
/// asks the board (LeaderBoardControll) to refetch.
/// </summary>
public class WeekWiseLeaderBoard : MonoBehaviour
{
	ContestManager _cManager;
	public GameObject LeaderBoardHeader;

	public GameObject _leaderBoardControl;
	GameObject previousSchedule;
	GameObject currentSchedule;
	public GameObject noLeaderBoard;
	public Transform leaderBoardContent;
	bool canTouch = true;
	int currentTab = -1;

    private void OnEnable()
	{
	}

    private void Start ()
	{
		_cManager = transform.parent.gameObject.GetComponent<ContestManager>();
		LeaderBoardHeader.GetComponent<ContestWeeks>().SetData(_cManager.allWeeks);
		if (_cManager.hasContest) {
			if (leaderBoardContent.childCount > 1)
			{
				noLeaderBoard.SetActive(false);
			}
			else
			{
				noLeaderBoard.SetActive(true);
			}
			createSchedule(_cManager.currentRunningWeek);
		}else
			createSchedule(_cManager.allWeeks.Count - 1);
		Invoke("moveTab", 1.0f);

    }
	void moveTab()
	{
		// Needs at least currentTab + 1 children (tab 3 needs four) so that GetChild stays in
		// range.
		if (currentTab > -1 && LeaderBoardHeader.GetComponent<ScrollRect>().content.childCount >= currentTab + 1)
		{
			var tab = LeaderBoardHeader.GetComponent<ScrollRect>().content.GetChild(currentTab).gameObject;
			LeaderBoardHeader.GetComponent<ScrollRectEnsureVisible>().CenterOnItem(tab.GetComponent<RectTransform>());

		}
	}
	public void moveWeekToCenter(GameObject weekObj)
	{
		if (canTouch && GameManager.getInstance().leaderBoardCurrentWeek != null)
		{
			// Week objects are named by a 1-based number, so "3" selects index 2; a name that is
			// not a number makes int.Parse throw.
			int pos = int.Parse(weekObj.name) - 1;
			LeaderBoardHeader.GetComponent<ScrollRectEnsureVisible>().CenterOnItem(weekObj.GetComponent<RectTransform>());
			
			createSchedule(pos);
			currentSchedule = weekObj.transform.Find("UnderLine").gameObject;
			currentSchedule.SetActive(true);
			removePreviousSchedules();

			if (leaderBoardContent.childCount > 1)
			{
				noLeaderBoard.SetActive(false);
			}
			else
			{
				noLeaderBoard.SetActive(true);
			}
		}
		// This is stored even when the block above was skipped, so while leaderBoardCurrentWeek is
		// null a tap only records the week.
		GameManager.getInstance().leaderBoardCurrentWeek = weekObj;
	}
	void removePreviousSchedules()
	{
		if (previousSchedule != null && previousSchedule != currentSchedule)
		{
			previousSchedule.SetActive(false);
			previousSchedule = null;
		}
		previousSchedule = currentSchedule;
		currentSchedule = null;
		canTouch = true;
	}
	
	public void createSchedule(int childPos)
	{
		if (!canTouch)
		{
			return;
		}
		if (currentTab == childPos || !canTouch) return;
		currentTab = childPos;

		// The position indexes allContests and must be within that list; the id is stored before
		// getLeaderBoard is called.
		PlayerPrefs.SetString("contest_id_leaderBoard", _cManager.allContests[childPos].contest_id);
		_leaderBoardControl.GetComponent<LeaderBoardControll>().getLeaderBoard();
	}
	
}
