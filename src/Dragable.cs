/*
 * Lets a UI item be dragged out of a list, or passes the gesture to a ScrollRect, depending on the
 * direction of the first drag movement. For an item drag it clones controller, hides the original
 * by scaling it to zero, and moves the clone under the pointer, shrinking it as it nears
 * thresholdObject. On end drag it raycasts under the pointer, raises OnobjectDetected with a
 * target chosen by tag or OnObjectUnDetected(true), destroys the clone and restores the original.
 * layoutElement and controller must be set, in the inspector or through InitializeDrag, before a
 * drag starts.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class Dragable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{

	public LayoutElement layoutElement;
	public GameObject controller;       //Controller is the item whose point we want to move
	public GameObject artifactInfoPanel;
	private RectTransform rectTransform;

	public string tagName;
	private GameObject dragableObject;

	public bool horizontalScroll;


	public Transform ParentTransform;
	/// <summary>
	/// Width in degrees of the band around the scroll axis that counts as scrolling. With 45 and
	/// vertical scrolling, an angle from the right below 67.5 or above 112.5 drags the item. With
	/// horizontal scrolling, an angle between 22.5 and 157.5 drags it.
	/// </summary>
	float threshold = 45f;
	public event Action<GameObject> OnobjectDetected;
	public event Action<bool> OnObjectUnDetected;
	/// <summary>
	/// Chosen once in OnBeginDrag; OnDrag and OnEndDrag use it to decide whether to forward events
	/// to scrollRect.
	/// </summary>
	bool alloScroll = false;
	public Transform destinationTransform;

	public ScrollRect scrollRect;

	void Start()
	{
		// The root canvas rect is the plane used to turn the screen mouse position into a world
		// point, both for the clone's position and for the threshold distance.
		rectTransform = transform.root.GetComponent<RectTransform>();
	}

	public void InitializeDrag(LayoutElement layoutElement, GameObject controller)
	{
		this.layoutElement = layoutElement;
		this.controller = controller;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (artifactInfoPanel != null)
		{
			artifactInfoPanel.SetActive(false);
		}
		float angle = Vector2.Angle(Vector2.right, eventData.delta);
		bool toDrag = false;
		if (horizontalScroll == false)
		{
			if (angle < 90f - (threshold / 2f) || angle > 90f + (threshold / 2f))
			{
				toDrag = true;
			}
		}
		if (horizontalScroll == true)
		{
			if (angle > (threshold / 2f) && angle < 180f - (threshold / 2f))
			{
				toDrag = true;
			}
		}

		if (toDrag)
		{
			alloScroll = false;
			// Only one clone exists at a time; OnEndDrag destroys it and resets the field to null.
			if (dragableObject == null)
			{
				// Instantiate names the copy "<name>(Clone)", so only a controller named "icon"
				// keeps taking part in layout; for any other controller the layout group stops
				// reserving its slot.
				dragableObject = Instantiate(controller);
				//For HorizontalGrid and VerticalGrid
				if (dragableObject.name == "icon(Clone)")
				{
					layoutElement.ignoreLayout = false;
				}
				else
				{
					layoutElement.ignoreLayout = true;
				}
				// The original stays in the hierarchy at zero scale, and OnEndDrag sets its scale
				// back to one.
				controller.transform.localScale = Vector3.zero;

				// With no ParentTransform, the clone goes under this object's great-grandparent.
				// Passing false keeps its local values rather than its world position.
				if (ParentTransform == null)        // if no parent found - in mini cards case
					dragableObject.transform.SetParent(transform.parent.parent.parent, false);
				else
					dragableObject.transform.SetParent(ParentTransform, false);
			}
		}
		else
		{
			alloScroll = true;
			if (scrollRect != null)
			{
				scrollRect.OnBeginDrag(eventData);
			}
		}


		// added for dynamic threshold scaling
		RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Input.mousePosition, eventData.pressEventCamera, out startPos);
		// Distance from the press point to thresholdObject, used in OnDrag as the distance at
		// which the shrink is complete.
		if (thresholdObject != null)
		{
			destinationThreshold = Mathf.Abs(Vector2.Distance(startPos, thresholdObject.transform.position));
		}
	}

	[SerializeField] private RectTransform thresholdObject;      // transform of the object which needs to be used for threshold distance
	private Vector3 startPos;
	private float destinationThreshold;
	public void OnDrag(PointerEventData data)
	{
		if (alloScroll && scrollRect != null)
			scrollRect.OnDrag(data);

		if (artifactInfoPanel != null)
		{
			artifactInfoPanel.SetActive(true);
		}
		if (dragableObject != null)
		{
			Vector3 end_pos = Vector3.zero;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, Input.mousePosition, data.pressEventCamera, out end_pos);

			if (thresholdObject != null)
			{
				float dist_from_start = Mathf.Abs(Vector3.Distance(startPos, end_pos));
				// The scale falls linearly from 1 to thresholdObject's x scale and is capped
				// there. For example, with a threshold of 200 and an x scale of 0.5, a drag of 100
				// gives 1 - 100/200 * 0.5 = 0.75, and any drag of 200 or more gives 0.5.
				float perc = 1f - Mathf.Min(dist_from_start, destinationThreshold) / destinationThreshold * (1f - thresholdObject.transform.localScale.x);
				dragableObject.transform.localScale = Vector3.one * perc;
			}

			dragableObject.transform.position = end_pos;

		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		// reset the start screen position for threshold scaling
		startPos = Vector3.zero;

		if (artifactInfoPanel != null)
		{
			artifactInfoPanel.SetActive(true);
		}

		if (alloScroll && scrollRect != null)
			scrollRect.OnEndDrag(eventData);

		if (dragableObject != null)
		{
			layoutElement.ignoreLayout = false;
			controller.transform.localScale = Vector3.one;

			List<RaycastResult> raycastResults = new List<RaycastResult>();
			// Raycasts at the release position. The loop takes the first result whose tag equals
			// tagName.
			EventSystem.current.RaycastAll(eventData, raycastResults);


			for (int i = 0; i < raycastResults.Count; i++)
			{
				RaycastResult result = raycastResults[i];
				if (result.gameObject.tag == tagName)
				{
					// A drop on a "SelectedHero" object first looks for any "SelectedPanel" hit
					// whose CardCell already holds card data, and hands that cell over.
					if (raycastResults[i].gameObject.tag == "SelectedHero")
					{
						for (int j = 0; j < raycastResults.Count; j++)
						{
							if (raycastResults[j].gameObject.tag == "SelectedPanel")
							{
								Transform tr = raycastResults[j].gameObject.transform;
								CardCell card = tr.GetComponent<CardCell>();
								if (card.cardData != null)
								{
									if (OnobjectDetected != null)
									{
										OnobjectDetected(card.gameObject);
										Destroy(dragableObject);
										dragableObject = null;
										return;
									}
								}
							}
						}
						// If no such cell is hit, the hero's children from index 1 onward are
						// searched, and the first CardCell with no card data is the target.
						Transform parent = raycastResults[i].gameObject.transform;
						for (int k = 1; k < parent.childCount; k++)
						{
							CardCell card = parent.GetChild(k).GetComponent<CardCell>();
							if (card.cardData == null)
							{
								if (OnobjectDetected != null)
								{
									OnobjectDetected(card.gameObject);
									Destroy(dragableObject);
									dragableObject = null;
									return;
								}
							}
						}
						for (int k = 1; k < parent.childCount; k++)
						{
							CardCell card = parent.GetChild(k).GetComponent<CardCell>();
							if (card.cardData == null)
							{
								if (OnobjectDetected != null)
								{
									OnobjectDetected(card.gameObject);
									Destroy(dragableObject);
									dragableObject = null;
									return;
								}
							}
						}
					}
					else
					{
						// For any other matching tag, the hit object itself is passed on.
						if (OnobjectDetected != null)
						{
							OnobjectDetected(raycastResults[i].gameObject);
							Destroy(dragableObject);
							dragableObject = null;
							return;
						}
					}
				}
			}
			// Reached when nothing matched or no listener was subscribed; the clone is destroyed
			// in this case as well.
			if (OnObjectUnDetected != null)
			{
				OnObjectUnDetected(true);
			}
			Destroy(dragableObject);
			dragableObject = null;
		}

	}
}
