/*
 * Passes drags to an optional vertical ScrollRect only when the gesture is mostly vertical.
 * OnBeginDrag records the start point and always forwards. OnDrag recomputes the offsets from that
 * point, and OnEndDrag reuses the last offsets to decide whether to forward.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BadgeScrollView : MonoBehaviour, IDragHandler,IBeginDragHandler,IEndDragHandler
{


    public void OnBeginDrag(PointerEventData eventData)
    {
        startPoint = eventData.position;
        if(verticalScroll != null)
        {
            verticalScroll.OnBeginDrag(eventData);
        }   
    }

    public void OnDrag(PointerEventData eventData)
    {
        diffX = startPoint.x - eventData.position.x;
        diffY = startPoint.y - eventData.position.y;

        // Equal offsets count as vertical. For example, diffX 5 and diffY 20 is forwarded, while
        // diffX 40 and diffY 10 is not.
        if (Mathf.Abs(diffX) > Mathf.Abs(diffY))
        {
        }
        else
        {
            if(verticalScroll != null)
            {
                verticalScroll.OnDrag(eventData);
            }           
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Uses diffX and diffY from the last OnDrag call; they are not recomputed from the end
        // position.
        if (Mathf.Abs(diffX) > Mathf.Abs(diffY))
        {
        }
        else
        {
            if(verticalScroll != null)
            {
                verticalScroll.OnEndDrag(eventData);
            }      
        }
    }

    private Vector2 startPoint;
    public ScrollRect verticalScroll;
    float diffX;
    float diffY;
}
