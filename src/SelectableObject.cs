/*
 * Invokes the Trigger event every time the pointer leaves this UI object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class SelectableObject : MonoBehaviour, IPointerExitHandler
{
    public UnityEvent Trigger;

    public void OnPointerExit(PointerEventData eventData)
    {
        Trigger.Invoke();
    }
}
