/*
 * Shows a card's copies in a TableView that each ConsolidatedCardCell fills in. It also handles
 * horizontal swipes, which flip every visible cell between front and back. SetData and
 * SetTradeCardsData store the card list and schedule Reload. The table pulls its row count and
 * cell contents through delegates that are attached in OnEnable and removed in OnDisable. In trade
 * mode, the SmallCardCell that opened the view supplies the selection controller and parent card,
 * and OkButton reloads that cell and destroys the panel.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Spine.Unity;
using UnityEngine.EventSystems;

public class ConsolidatedCardsView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public Text titleText;
	public Transform content;
	[SerializeField]
	TableView tableView;
	SkeletonAnimation spineKnight;
	/// <summary>
	/// Must be set before the table asks for its row count, because CellCountForTableView reads it
	/// directly.
	/// </summary>
	List<Card> items;

	/// <summary>
	/// When non-null, the view is in trade mode and every cell is loaded with this cell's
	/// controller and card.
	/// </summary>
	SmallCardCell smallCardCell;

	public bool isFront = true;
	Vector2 startPoint;
	public bool isDragging = false;
	void Start()
	{
		GameManager.getInstance().BookMarkAction += BookMarkAction;
	}
	void OnDestroy()
	{
		if (GameManager.getInstance() != null)
		{
			GameManager.getInstance().BookMarkAction -= BookMarkAction;
		}
	}
	void OnEnable()
	{
		tableView.cellCountForTableView = CellCountForTableView;
		tableView.willShowCellAtIndex = WillShowCellAtIndex;
	}

	void OnDisable()
	{
		tableView.cellCountForTableView = null;
		tableView.willShowCellAtIndex = null;
	}

	/// <summary>
	/// After the table is rebuilt, the duplicate-select tutorial is skipped if any copy is already
	/// locked for trade. With a card_count of 1, the single card's own lock decides. Otherwise the
	/// tutorial points at the first child of content, so content must have at least one child.
	/// </summary>
	public void Reload()
	{
		tableView.Reload();
		if (smallCardCell != null)
		{
			bool canPerformTradeFlow = false;
			if (smallCardCell.item.card_count > 1)
			{
				for (int i = 0; i < smallCardCell.item.sameCards.Count; i++)
				{
					if (smallCardCell.item.sameCards[i].lock_status && smallCardCell.item.sameCards[i].lock_undr == "trade")
					{
						canPerformTradeFlow = true;
						break;
					}
				}
			}
			else
			{
				canPerformTradeFlow = smallCardCell.item.lock_status;
			}

			if (canPerformTradeFlow)
			{
				return;
			}
		}

		if (TradeTutorialController.instance != null)
		{
			if (TradeTutorialController.instance.CanShowTutorial(State.DuplicateCardSelect.ToString()))
			{
				var cellObj = content.GetChild(0).GetComponent<ConsolidatedCardCell>();
				if (cellObj != null)
					TradeTutorialController.instance.ShowTutorial(State.DuplicateCardSelect, cellObj.gameObject);
			}
		}

	}

	public void SetData(List<Card> cardList, bool isIAP, int expireTime, string title = "YourCards", SkeletonAnimation knightAnim = null)
	{
		titleText.text = LocalizationManager.Instance.GetText(title);

		if (knightAnim != null)
		{
			spineKnight = knightAnim;
		}

		items = cardList;

		// Reload is run after a short delay instead of right away. SetTradeCardsData uses 0.1 s.
		Invoke("Reload", Time.deltaTime);

	}

	public void SetTradeCardsData(List<Card> cardList, bool isIAP, int expireTime, SmallCardCell cell = null, string title = "YourCards")
	{
		titleText.text = LocalizationManager.Instance.GetText(title);

		items = cardList;
		smallCardCell = cell;
		Invoke("Reload", 0.1f);
	}

	int CellCountForTableView(TableView sender)
	{
		return items.Count;
	}

	void WillShowCellAtIndex(TableView sender, TableViewCell cell, int index)
	{
		if (smallCardCell != null)
		{
			// The row index is also used as the index into the parent card's sameCards, so items
			// must be in the same order as that list.
			cell.GetComponent<ConsolidatedCardCell>().Load(this, items[index], isFront, true, smallCardCell.iSelectCell, index, smallCardCell.item);
		}
		else
		{
			cell.GetComponent<ConsolidatedCardCell>().Load(this, items[index], isFront);
		}
	}


	/// <summary>
	/// Refreshes the originating small card with the face that is currently showing, then destroys
	/// the parent object of this view, which closes the whole panel.
	/// </summary>
	public void OkButton()
	{
		if (spineKnight != null)
		{
			spineKnight.GetComponent<MeshRenderer>().sortingOrder = 3;
		}

		if (smallCardCell != null)
		{
			smallCardCell.Load(smallCardCell.item, smallCardCell.index, !smallCardCell.isFlipped, smallCardCell.showCardBackDirect, true, smallCardCell.iSelectCell);
		}
		Destroy(transform.parent.gameObject);
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		startPoint = eventData.position;
		isDragging = true;
	}

	public void OnDrag(PointerEventData eventData) { }

	public void OnEndDrag(PointerEventData eventData)
	{
		isDragging = false;
		var pos = eventData.position;
		float m_slideFirstX = pos.x;
		float dragStart = startPoint.x;

		Vector2 dragDirection = pos - startPoint;

		// calculate angle, and get into 0-360 format
		float nDirLen = 57.29578f * Mathf.Atan2(dragDirection.y, dragDirection.x);
		// Converts to the 0 to 360 range. For example, a drag of (-150, -200) gives about -126.9°,
		// which becomes 233.1°. That falls in neither 45° band, so it is not a swipe.
		if (nDirLen < 0f)
		{
			nDirLen = 360f + nDirLen;
		}

		SwipeDirection swipeDirection = SwipeDirection.SWIPE_INVALID;

		if ((nDirLen < 22.5f) || (nDirLen >= (360f - 22.5f)))
		{
			swipeDirection = SwipeDirection.SWIPE_RIGHT;
		}
		else if ((nDirLen < (180 + 22.5f)) && (nDirLen >= (180f - 22.5f)))
		{
			swipeDirection = SwipeDirection.SWIPE_LEFT;
		}

		// Besides a mostly horizontal angle, the finger must travel more than 100 units in x. For
		// example, a drag of (200, 30) at about 8.5° counts as a right swipe.
		if (swipeDirection != SwipeDirection.SWIPE_INVALID && Mathf.Abs(m_slideFirstX - dragStart) > 100f)
		{
			GameManager.getInstance().soundManager.PlaySound(ESoundEffect.swipe_cards_album);
			isFront = !isFront;
			for (int i = 0; i < content.childCount; i++)
			{
				Transform trans = content.GetChild(i);
				trans.GetComponent<ConsolidatedCardCell>().ShowFlipAnimation();
			}
		}
	}

	/// <summary>
	/// Updates the first card with a matching c_id. The table reloads even when no card matches.
	/// </summary>
	public void BookMarkAction(bool isBookMarked, Card cardItem)
	{
		Card originalData = items.Find(obj => obj.c_id == cardItem.c_id);

		if (!isBookMarked)
		{
			if (originalData != null)
			{
				originalData.bookmarked = false;
			}
		}
		else
		{
			if (originalData != null)
			{
				originalData.bookmarked = true;
			}
		}
		tableView.Reload();
	}
}
