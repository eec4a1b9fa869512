// The game's HelpCellView, written from its caller BlitzScroringSystemCell: one row of a help section, a key
// and its value.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a help section: the key (an action, a rank) and its value (the points, the reward). Reward
/// rows show the coin icon beside the value, and the last row of a section has no separator under it.
/// </summary>
public class HelpCellView : MonoBehaviour
{
    public Text keyText;
    public Text valueText;
    public GameObject separator;
    public GameObject rewardIcon;

    public void SetView(string key, string value, bool isLastCell, bool isReward)
    {
        keyText.text = key;
        valueText.text = value;
        separator.SetActive(!isLastCell);
        rewardIcon.SetActive(isReward);
    }
}
