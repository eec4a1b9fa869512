/*
 * Expands one player row at a time. A tap starts a coroutine that waits for the end of the frame.
 * It then either collapses the row remembered in prevUserCell or grows the tapped row by its info
 * panel's height and turns its arrow. Because a tap while a row is open only collapses that row,
 * the next tap is what expands.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PackWarUserDetailsView : MonoBehaviour
{
    PackWarUserItem prevUserCell;

    public void UserItemTapAction(PackWarUserItem currentCell)
    {
       StartCoroutine(SetUserItemSize(currentCell));
    }

    IEnumerator SetUserItemSize(PackWarUserItem currentCell)
    {
        // Waiting until the frame's end lets the layout settle before sizeDelta is read, so the
        // height added or removed matches the rendered info panel.
        yield return new WaitForEndOfFrame();

        Vector2 prevSize = currentCell.userCellTrans.sizeDelta;
        currentCell.UserInfo.SetActive(false);
        if (prevUserCell != null)
        {
            prevSize = prevUserCell.userCellTrans.sizeDelta;
            prevUserCell.userCellTrans.sizeDelta = new Vector2(prevSize.x, prevSize.y - prevUserCell.userInfoTrans.sizeDelta.y);
            prevUserCell.UserInfo.SetActive(false);
            prevUserCell.arrow.GetComponent<RectTransform>().eulerAngles = new Vector3(0,0,0);
            prevUserCell = null;
        }
        else
        {
            currentCell.userCellTrans.sizeDelta = new Vector2(prevSize.x, prevSize.y + currentCell.userInfoTrans.sizeDelta.y);
            currentCell.UserInfo.SetActive(true);
            currentCell.arrow.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, -90);
            prevUserCell = currentCell;
        }
    }

}
