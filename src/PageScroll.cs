// The game's PageScroll, written from its callers: a pager over the pages that a panel holds side by side, one page
// width apart. A swipe or a selected page moves the panel to that page; Animate runs on each change of page.
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class PageScroll : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	/// <summary>
	/// Holds the pages, one child each.
	/// </summary>
	public RectTransform panel;
	/// <summary>
	/// The number of pages. When not set before Start, it is the panel's child count.
	/// </summary>
	public int count;

	protected int currentPage;

	// A swipe shorter than this snaps back to the page it started on.
	private const float SwipeDistance = 50f;
	private const float MoveTime = 0.25f;

	private float dragStartX;
	private Coroutine move;

	protected virtual void Start()
	{
		if (count == 0 && panel != null) {
			count = panel.childCount;
		}
	}

	public virtual void OnBeginDrag(PointerEventData eventData)
	{
		dragStartX = eventData.position.x;
	}

	/// <summary>
	/// The content follows the finger through its ScrollRect; the page is decided when the drag ends.
	/// </summary>
	public virtual void OnDrag(PointerEventData eventData)
	{
	}

	/// <summary>
	/// A swipe to the left shows the next page, to the right the previous one.
	/// </summary>
	public virtual void OnEndDrag(PointerEventData eventData)
	{
		float distance = eventData.position.x - dragStartX;
		if (distance <= -SwipeDistance) {
			OnPageSelect(currentPage + 1);
		}
		else if (distance >= SwipeDistance) {
			OnPageSelect(currentPage - 1);
		}
		else {
			MoveTo(currentPage);
		}
	}

	/// <summary>
	/// Goes to the page, kept within the first and the last one. Selecting the page already shown
	/// only puts it back in place.
	/// </summary>
	public virtual void OnPageSelect(int index)
	{
		if (count <= 0) {
			return;
		}
		index = Mathf.Clamp(index, 0, count - 1);
		if (index == currentPage) {
			MoveTo(currentPage);
			return;
		}
		Animate(index);
	}

	/// <summary>
	/// Makes the page the current one and moves the panel to it.
	/// </summary>
	public virtual void Animate(int index)
	{
		currentPage = index;
		MoveTo(index);
	}

	/// <summary>
	/// Shows the next page (called by name from InvokeRepeating).
	/// </summary>
	public void ChangePage()
	{
		OnPageSelect(currentPage + 1);
	}

	protected float PageWidth {
		get { return ((RectTransform)transform).rect.width; }
	}

	/// <summary>
	/// Slides the panel to the page over a short time, or puts it there at once when this object is
	/// inactive.
	/// </summary>
	protected void MoveTo(int index)
	{
		if (panel == null) {
			return;
		}
		if (move != null) {
			StopCoroutine(move);
			move = null;
		}
		float targetX = -index * PageWidth;
		if (isActiveAndEnabled) {
			move = StartCoroutine(Move(targetX));
		}
		else {
			SetPanelX(targetX);
		}
	}

	private IEnumerator Move(float targetX)
	{
		float startX = panel.anchoredPosition.x;
		for (float time = 0f; time < MoveTime; time += Time.deltaTime) {
			SetPanelX(Mathf.Lerp(startX, targetX, time / MoveTime));
			yield return null;
		}
		SetPanelX(targetX);
		move = null;
	}

	private void SetPanelX(float x)
	{
		panel.anchoredPosition = new Vector2(x, panel.anchoredPosition.y);
	}
}
