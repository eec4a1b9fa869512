// The game's home latest-inserts panel: the insert cards that players pulled lately, shown on the
// home screen.
using System.IO;
using Extensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row per latest insert pull: the player's picture and nickname, how many insert cards they
/// got, and the card's picture. noInsertsObject shows while there is none.
/// </summary>
public class HomeInsertViewController : MonoBehaviour
{
    public GameObject insertCell;
    public Transform content;
    public GameObject noInsertsObject;
    public int maxAlerts = 5;

    /// <summary>
    /// Asks for the latest insert pulls; the player's own pulls show the player's own picture.
    /// </summary>
    public void LoadInsertAlerts(UserDetailsResponseModel userDetails)
    {
        GameManager.getInstance().apiHandler.GetLatestInsertCards(true, (isSuccess, inserts) =>
        {
            // The home view may be gone by the time the reply arrives.
            if (this == null)
            {
                return;
            }
            content.DestroyAllChild();
            bool hasInserts = isSuccess && inserts != null && inserts.Count > 0;
            noInsertsObject.SetActive(!hasInserts);
            if (!hasInserts)
            {
                return;
            }

            int count = Mathf.Min(inserts.Count, maxAlerts);
            for (int i = 0; i < count; i++)
            {
                HomeInsertCardModel insert = inserts[i];
                GameObject cell = Instantiate(insertCell, content, false);
                cell.SetActive(true);
                cell.transform.Find("UserNameText").GetComponent<Text>().text = string.IsNullOrEmpty(insert.nn) ? string.Empty : insert.nn.ToUpper();
                cell.transform.Find("InsertText").GetComponent<Text>().text = insert.cnt + " " + LocalizationManager.Instance.GetText("InsertCards").ToUpper();

                Image profilePic = cell.transform.Find("ProfilePic").GetComponent<Image>();
                bool isMine = userDetails != null && insert.uid == userDetails.user_id;
                GameManager.getInstance().GetProfilePic(insert.profpic, isMine, (Sprite sprite) =>
                {
                    if (sprite != null && profilePic != null)
                    {
                        profilePic.sprite = sprite;
                    }
                });

                Image cardImage = cell.transform.Find("CardImage").GetComponent<Image>();
                if (!string.IsNullOrEmpty(insert.cthumb))
                {
                    GameManager.getInstance().DownloadFile(insert.cthumb, Application.temporaryCachePath + "/Cards", Path.GetFileName(insert.cthumb), QueuePriority.Medium, null, (Sprite sprite) =>
                    {
                        if (sprite != null && cardImage != null)
                        {
                            cardImage.sprite = sprite;
                        }
                    });
                }
            }
        });
    }
}
