/*
 * Shows an icon downloaded into the temporary cache, with the shine placeholder active until the
 * sprite arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class HomeInventoryCell : MonoBehaviour {
    public Image iconImage;
    public GameObject shineObject;

    public void SetView(string url) {
        shineObject.SetActive(true);
        GameManager.getInstance().DownloadFile(url, Application.temporaryCachePath, Path.GetFileName(url), QueuePriority.High, iconImage.transform, (sprite) => {
            // Unity's overloaded null check skips the update if the cell was destroyed before the
            // download finished.
            if (iconImage != null) {
                iconImage.sprite = sprite;
                shineObject.SetActive(false);
            }
        });
    }

}
