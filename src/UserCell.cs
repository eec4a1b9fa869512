// The game's UserCell, written from its caller LiveEventController: one participant of a case-break replay,
// with the count of the base and insert cards dealt to them so far.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A participant's cell in the replay's row of users. Load shows the user with no cards; SetData counts
/// the cards they receive, and WaitForSecond highlights them while an insert card is announced.
/// </summary>
public class UserCell : MonoBehaviour
{
    public Text userNameText;
    public Image profileImage;
    public Text baseCardsText;
    public Text insertCardsText;
    public GameObject glow;

    public LiveUser liveUser;

    private int baseCardsCount;
    private int insertCardsCount;

    /// <summary>
    /// The cell's place in the row (index of count) is LiveEventController's layout; the cell shows the
    /// same wherever it is.
    /// </summary>
    public void Load(int index, LiveUser _liveUser, int count)
    {
        liveUser = _liveUser;
        baseCardsCount = 0;
        insertCardsCount = 0;
        glow.SetActive(false);

        userNameText.text = string.IsNullOrEmpty(liveUser.name) ? string.Empty : liveUser.name.ToUpper();
        ShowCounts();

        GameManager.getInstance().GetProfilePic(liveUser.image, false, (Sprite sprite) =>
        {
            // The cell may be destroyed (a replay rebuilds the row) before the picture arrives.
            if (profileImage != null && sprite != null)
            {
                profileImage.sprite = sprite;
            }
        });
    }

    /// <summary>
    /// Adds the cards to the user's base or insert count one at a time, with the cell lit meanwhile.
    /// </summary>
    public IEnumerator SetData(int cards, bool isBaseCard)
    {
        glow.SetActive(true);
        for (int i = 0; i < cards; i++)
        {
            if (isBaseCard)
            {
                baseCardsCount++;
            }
            else
            {
                insertCardsCount++;
            }
            ShowCounts();
            yield return new WaitForSeconds(0.1f);
        }
        glow.SetActive(false);
    }

    /// <summary>
    /// Lights the cell for a second: the user who gets the insert card being announced. SetData turns the
    /// light off when the card has been counted.
    /// </summary>
    public IEnumerator WaitForSecond()
    {
        glow.SetActive(true);
        yield return new WaitForSeconds(1f);
    }

    private void ShowCounts()
    {
        baseCardsText.text = baseCardsCount.ToString();
        insertCardsText.text = insertCardsCount.ToString();
    }
}
