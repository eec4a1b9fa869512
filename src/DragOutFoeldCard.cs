/*
 * Lets a card already placed on a field position be dragged back into the card list. OnBeginDrag
 * clones the controller object under ParentTransform and hides the placed card's icon. OnDrag
 * moves the clone under the pointer. OnEndDrag raycasts the UI at the release point: a hit on the
 * list object frees the position and returns the card to its scroll group, while any other release
 * shows the icon again. The clone is destroyed at the end of every drag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragOutFoeldCard : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    GameObject dragableObject;
    public Transform ParentTransform;
    public GameObject controller;
    RectTransform rectTransform;

    public MyTeamController teamController;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Taken at each drag start because OnDrag needs it to turn the pointer into a world point.
        rectTransform = transform.root.GetComponent<RectTransform>();
        if (dragableObject == null)
        {
            dragableObject = Instantiate(controller);
            controller.gameObject.transform.parent.GetComponent<ContestFieldCard>().CardIcon.enabled = false;

            dragableObject.transform.SetParent(ParentTransform, false);
        }
    }

    public void OnDrag(PointerEventData data)
    {
        if (dragableObject != null)
        {
            Vector3 worldPos = Vector3.zero;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Input.mousePosition, data.pressEventCamera, out worldPos);
            dragableObject.transform.position = worldPos;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        List<RaycastResult> UIRaycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, UIRaycastResults);

        bool isInList = false;
        for (int i = 0; i < UIRaycastResults.Count; i++)
        {
            // The drop target is recognised by GameObject name alone.
            if (UIRaycastResults[i].gameObject.name == "TableViewCards")
            {
                isInList = true;
                ContestFieldCard card = controller.gameObject.transform.parent.GetComponent<ContestFieldCard>();
                if (teamController != null)
                {
                    // The position key passed is the name of this object's parent.
                    teamController.removeCardFromPos(base.gameObject.transform.parent.name, card.item);
                }
                card.cardScroll.addCardBackToGroup(card.item);
                card.removeCardPutBack();
            }
        }
        if (!isInList)
        {
            controller.gameObject.transform.parent.GetComponent<ContestFieldCard>().CardIcon.enabled = true;
        }
        if (dragableObject != null)
        {
            Destroy(dragableObject);
        }
        dragableObject = null;
    }
}
