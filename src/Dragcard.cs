/*
 * Drags a card out of a scrollable list onto a team's field positions, or hands the gesture to the
 * list's ScrollRect when the motion runs along the scroll axis. OnBeginDrag chooses between the
 * two from the first pointer delta. For a card drag it clones the controller object, hides the
 * source and parents the clone above the list. OnDrag moves and shrinks the clone. OnEndDrag
 * raycasts the UI and places the card on an unlocked eligible position through MyTeamController
 * and the contest table, or reports the outcome through the two events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Dragcard : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

    public LayoutElement layoutElement;
    public GameObject controller;
    public GameObject artifactInfoPanel;
    public string tagName;
    GameObject dragableObject;
    public bool horizontalScroll = false;
    public Transform ParentTransform;
    public event Action<GameObject> OnobjectDetected;
    public event Action<bool> OnObjectUnDetected;
    public Transform destinationTransform;
    public ScrollRect scrollRect;
    /// <summary>
    /// Width in degrees of the cone around the scroll axis that counts as scrolling, with half of
    /// it on each side of the axis.
    /// </summary>
    float threshold = 45;
    RectTransform rectTransform;
    bool alloScroll;
    float cutOffset = 5f;
    [SerializeField]
    RectTransform thresholdObject;
    Vector3 startPos;
    float distanceOffset;

    public MyTeamController teamController;
    public frame8.ScrollRectItemsAdapter.GridExample.ContestCardsTable contestScroll;

    void Start ()
    {
        rectTransform = transform.root.GetComponent<RectTransform>();
    }

    public void InitializeDrag(LayoutElement layoutElement, GameObject controller)
    {
        this.layoutElement = layoutElement;
        this.controller = controller;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if(artifactInfoPanel != null)
            artifactInfoPanel.SetActive(false);

        // Vector2.Angle gives 0 to 180 degrees whatever the direction. With threshold 45, a
        // vertical list treats theta below 67.5 or above 112.5 as a card drag, so a mostly
        // sideways move lifts the card. A horizontal list treats theta between 22.5 and 157.5 as a
        // card drag.
        float theta = Vector2.Angle(Vector2.right, eventData.delta);
        bool touchedImage = false;

        if (!horizontalScroll)
        {
            if ((theta < (90 - threshold / 2) || theta > (90 + threshold / 2)))
            {
                touchedImage = true;
            }
        }
        if (horizontalScroll)
        {
            if ((theta > (threshold / 2) && theta < (180 - threshold / 2)))
            {
                touchedImage = true;
            }
        }
        if (touchedImage)
        {
            alloScroll = false;
            GameManager.getInstance().cardTouched = true;
            if (dragableObject == null)
            {
                dragableObject = Instantiate(controller);

                // Instantiate appends (Clone) to the source name, so this tests whether the
                // controller object is named icon. Only then does layoutElement keep its slot in
                // the layout during the drag.
                if (dragableObject.name == "icon(Clone)")
                {
                    layoutElement.ignoreLayout = false;
                }
                else
                {
                    layoutElement.ignoreLayout = true;
                }
                
                // The source is hidden by zero scale. It returns to full scale in OnEndDrag only
                // when a hit is not a field position or is a locked one.
                controller.transform.localScale = Vector3.zero;
                
                if (ParentTransform == null)
                {
                    dragableObject.transform.SetParent(transform.parent.parent.parent, false);
                }
                else
                {
                    dragableObject.transform.SetParent(ParentTransform, false);
                }
            }
           

        }
        else
        {
            // alloScroll makes OnDrag and OnEndDrag forward the rest of this gesture to
            // scrollRect.
            alloScroll = true;
            if (scrollRect != null)
            {
                scrollRect.OnBeginDrag(eventData);
            }
        }
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Input.mousePosition, eventData.pressEventCamera, out startPos);
    }

    public void OnDrag(PointerEventData data)
    {
        if(alloScroll && scrollRect != null)
        {
            scrollRect.OnDrag(data);
        }
        if (artifactInfoPanel != null)
            artifactInfoPanel.SetActive(true);
        if (dragableObject != null)
        {
            Vector3 worldPos = Vector3.zero;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Input.mousePosition, data.pressEventCamera, out worldPos);


            // While distanceOffset is at or below cutOffset, each drag event grows cutOffset by
            // 0.005 and raises the clone by that amount. Starting from 5, the first event lifts it
            // by 5.005 and the hundredth by 5.5. cutOffset is not reset in OnEndDrag, so the lift
            // carries into later drags.
            if (distanceOffset <= cutOffset)
            {
                cutOffset += 0.005f;
                worldPos.y = worldPos.y + cutOffset;
            }

            // Shrinks the clone by 0.01 per event until its x scale reaches 0.40, which takes
            // about 60 events from scale 1.
            if (dragableObject.transform.localScale.x > 0.40f)
            {
                var newScale = dragableObject.transform.localScale;
                newScale -= new Vector3(0.01f, 0.01f, 0.01f);
                dragableObject.transform.localScale = newScale;
            }

            dragableObject.transform.position = worldPos;
        }

    }

    public void OnEndDrag(PointerEventData eventData)
    {
        startPos = Vector3.zero;
        if (artifactInfoPanel != null)
            artifactInfoPanel.SetActive(true);
        if (alloScroll && scrollRect != null)
        {
            scrollRect.OnEndDrag(eventData);
        }

        if (dragableObject != null)
        {
            layoutElement.ignoreLayout = false;

            List<RaycastResult> UIRaycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, UIRaycastResults);

            // Hits are taken in raycast order. A hit ends the drag if it is an eligible position
            // or, failing that, if OnobjectDetected has a subscriber, so with a subscriber only
            // the first hit is examined.
            for (int i = 0; i < UIRaycastResults.Count; i++)
            {
               if (teamController.eligiblePos.Contains(UIRaycastResults[i].gameObject.name))
                {
                    var transform = UIRaycastResults[i].gameObject.transform;

                    ContestFieldCard test = transform.GetComponent<ContestFieldCard>();
                                    
                    if (!test.isLocked_Status)
                    {
                        test.dataObject.SetActive(false);
                        test.selec_Bg.gameObject.SetActive(false);

                        ContestCardData cardData = controller.GetComponent<ContestCardData>();
                        var card = test.SetFieldCardData(cardData.item, false, false,false);
                        // The position key is the hit object's name, the same string that was
                        // matched against eligiblePos.
                        teamController.setPositionData(cardData.item, true, UIRaycastResults[i].gameObject.name);

                        contestScroll.removeCellCardAfterCreatingTeam(cardData.item,card);
                    }
                    else
                    {
                        controller.transform.localScale = Vector3.one;
                    }
                    
                    Destroy(dragableObject);
                    dragableObject = null;
                    return;
                }
                else
                {
                    controller.transform.localScale = Vector3.one;
                }

                if (OnobjectDetected != null)
                {
                    OnobjectDetected(UIRaycastResults[i].gameObject);
                    Destroy(dragableObject);
                    dragableObject = null;
                    return;
                }
            }
        }
       
        // Reached when no hit ended the drag, including a scroll gesture that made no clone.
        if (OnObjectUnDetected != null)
        {
            OnObjectUnDetected(true);
        }
        
                
        Destroy(dragableObject);
        dragableObject = null;
    }
}
