/*
 * Holds inspector-assigned references for one player row: the row and info-panel RectTransforms,
 * the panel object and the arrow used by the expand/collapse logic, plus the icon and rank and
 * win/loss texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackWarUserItem : MonoBehaviour
{
    //for user item.
    public RectTransform userCellTrans;
    public RectTransform userInfoTrans;
    public GameObject UserInfo;
    public GameObject arrow;
    //the above is to show user info.   

    public Image playreIcon;
    public Text playerName;
    public Text rankText;
    public Text noOfcardsWinText;
    public Text noOfcardsLostText;
    public Text winPercenText;

    public void TapAction()
    {
        userInfoTrans.gameObject.SetActive(true);
    }
   
}
