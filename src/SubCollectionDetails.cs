/*
 * Fills one collection group row with the uppercased name, a fill ratio and a whole percentage,
 * using 0 when the total is zero instead of dividing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubCollectionDetails : MonoBehaviour
{
    public Text collectionCellName;
    public Text collectionPercentage;
    public Image _fillAmount;
    public GameObject shineObject;
    int percent;

    public void SetSubCollectionCellData(CollectionGroup collectionsData)
    {
        collectionCellName.text = collectionsData.nm.ToUpper();
        float collAmount = collectionsData.user_group_total_count == 0 ? 0f : (float)collectionsData.user_group_count / (float)collectionsData.user_group_total_count;
        _fillAmount.fillAmount = collAmount;
        percent = (int)((float)collAmount * 100.0f);
        // Any progress shows at least 1 percent, e.g. 2 of 500 is 0.4 percent, truncates to 0 and
        // is shown as 1.
        if (percent == 0 && collectionsData.user_group_count != 0)
        {
            percent = 1;
        }
        collectionPercentage.text = percent + "%";
    }
}
