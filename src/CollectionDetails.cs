/*
 * Shows one collection row: uppercased name, completion fill and a whole percentage, plus the
 * album image downloaded behind a shine overlay. The details button shows a spinner, fetches the
 * collection's groups with "100" as the size argument, and opens the sub-collection screen with
 * them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class CollectionDetails : MonoBehaviour
{
    Collection collectionsData;
    public Image collectionAlbumImage;
    public Text collectionCellName;
    public Text collectionPercentage;
    public Image _fillAmount;
    public GameObject shineObject;
    int percent;

    public void SetCollectionCellData(Collection collectionsData)
    {
        this.collectionsData = collectionsData;
        collectionCellName.text = collectionsData.nm.ToUpper();
        // Float ratio of collected to total; a total of zero gives Infinity or NaN here.
        float collAmount = (float)collectionsData.coll_cnt / (float)collectionsData.coll_tot_cnt;
        _fillAmount.fillAmount = collAmount;
        // Truncates toward zero. For example, 1 of 300 is 0.33 percent, becomes 0 and is then
        // raised to 1 so any progress shows; 299 of 300 shows 99.
        percent = (int)((float)collAmount * 100.0f);
        if (percent == 0 && collectionsData.coll_cnt != 0)
        {
            percent = 1;
        }
        collectionPercentage.text = percent + "%";
        shineObject.SetActive(true);
        GameManager.getInstance().DownloadFile(collectionsData.a_img, Application.temporaryCachePath, Path.GetFileName(collectionsData.a_img), QueuePriority.High, collectionAlbumImage.transform, (sprite) =>
        {
            // The shine is hidden only if the image component still exists when the download
            // finishes.
            if (collectionAlbumImage != null)
            {
                collectionAlbumImage.sprite = sprite;
                shineObject.SetActive(false);
            }
        });
    }

    public void OnClickSeeDetailsButton()
    {
        GameManager gamemanager = GameManager.getInstance();
        gamemanager.soundManager.PlaySound(ESoundEffect.button_tap);
        gamemanager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
        gamemanager.apiHandler.GetCollectionGroupForCollectionId(true, collectionsData.coll_id, string.Empty, "100", (isSuccess, collectionGroupList) =>
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                // The spinner stops before the success check, so failures also clear it.
                gamemanager.stopLoadingSpinner();
                if (isSuccess && this != null)
                {
                    GameObject subscreen = UIManager.Instance.CreateSubScreen("Prefabs/Views/SubCollectionScreen_Mystatus", 2);
                    subscreen.GetComponent<SubCollectionGroupView>().SetData(collectionGroupList);
                    // The scroll view is activated only after SetData has loaded the groups.
                    subscreen.GetComponent<SubCollectionGroupView>().scrollView.SetActive(true);
                }
            });
        });
    }
}
