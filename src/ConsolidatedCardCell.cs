/*
 * Shows one copy of a card in a swipeable list: its front and back faces, its stats and team logo,
 * its badges and an optional expiry countdown. Load fills every visual element from a Card and
 * resets the face to match the given side. In trade mode, OnTradeButtonAction and ToggleButton
 * lock or unlock the card both on the cell's item and on the matching entry in the parent card's
 * sameCards, then call Load again. Tapping opens a large card panel.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using System.IO;
using DG.Tweening;

public class ConsolidatedCardCell : TableViewCell
{
	public Image playerFrontIcon;
	public Animator animator;
	public GameObject shineObject;
	public GameObject specialFrame;

	public bool isFlipped;
	public Animator animatorComponent;
	public Image playerBackIcon;
	public Text playerNameText;
	public Text powerRankingText;
	public Text positionNameText;
	public Text multiplierText;
	public Image teamLogo;
	public GameObject go_BookMarkImage;
	public GameObject go_LockImage;
	public GameObject go_NewImage;

	public GameObject tradebutton;
	public Image tradeActive;
	public Image tradeInactive;

	private bool isInTrade;

	private ConsolidatedCardsView parentView;

	/// <summary>
	/// The card currently shown. Load sets it again on every call.
	/// </summary>
	public Card item { get; private set; }
	private int index;
	/// <summary>
	/// Card whose sameCards list holds this copy at index. ToggleButton writes through it, so it
	/// must be non-null in trade mode.
	/// </summary>
	private Card originalCard;

	private float ct;
	private float totalTime;
	public Timer cardExpireTime;
	public Text timerText;
	public GameObject timerparent;

	public void Load(ConsolidatedCardsView view, Card item, bool isFront, bool isTrade = false, ISelectCell controller = null, int index = 0, Card parentCard = null)
	{
		this.item = item;
		this.index = index;
		originalCard = parentCard;
		iSelectCell = controller;
		parentView = view;

		// Local variable that hides Component.transform and is passed as null to DownloadFile.
		Transform transform = null;

		// The shine plays until the thumbnail sprite arrives. With no thumbnail URL, or if no
		// sprite is returned, it keeps playing.
		shineObject.SetActive(true);
		animator.SetTrigger("Shining");

		if (!string.IsNullOrEmpty(item.thmb_img))
		{
			GameManager.getInstance().DownloadFile(item.thmb_img, Application.temporaryCachePath +
					"/Cards", Path.GetFileName(item.thmb_img), QueuePriority.High, transform, (sprite) =>
						{
							if (playerFrontIcon != null && sprite != null)
							{
								playerFrontIcon.sprite = sprite;
								shineObject.SetActive(false);
							}
						}
			);
		}

		// A typ of 0 hides the special frame. Any other value shows it.
		if (item.typ == 0)
		{
			specialFrame.SetActive(false);
		}
		else
		{
			specialFrame.SetActive(true);
		}


		// Checks the y component of the face container's rotation quaternion. A non-zero value
		// means the cell was left turned, so the Front trigger resets it before the face is
		// chosen.
		if (playerFrontIcon.transform.parent.localRotation.y != 0)
		{
			animatorComponent.SetTrigger("Front");
		}

		if (isFront)
		{
			playerFrontIcon.gameObject.SetActive(true);
			playerBackIcon.gameObject.SetActive(false);
			isFlipped = false;
		}
		else
		{
			playerFrontIcon.gameObject.SetActive(false);
			playerBackIcon.gameObject.SetActive(true);
			isFlipped = true;
		}

		powerRankingText.text = item.powRank.ToString();
		multiplierText.text = item.mulplr + "x";
		playerNameText.text = item.Card_Full_Name;
		positionNameText.text = item.PlayerPosition;

		GameManager.getInstance().GetTeamLogo(item.tmId.ToString(), (sprite) =>
		{
			if (sprite != null)
			{
				teamLogo.sprite = sprite;
			}
		});

		// Outside trade mode the lock icon shows the lock state. In trade mode the trade button
		// shows it instead, with tradeActive meaning locked.
		isInTrade = isTrade;

		if (isInTrade)
		{
			tradebutton.gameObject.SetActive(true);
			tradeActive.gameObject.SetActive(item.lock_status);
			tradeInactive.gameObject.SetActive(!item.lock_status);
		}

		if (!isInTrade)
		{
			go_LockImage.SetActive(item.lock_status);

			go_NewImage.SetActive(false);
			if (!string.IsNullOrEmpty(item.cDt))
			{
				try
				{
					// The parsed time has the local UTC offset subtracted before it is compared
					// with local now. For example, with an offset of +2 h, a parsed 12:00 becomes
					// 10:00; at 09:00 the next day that is 23 hours, so the "new" badge shows. A
					// string that fails to parse leaves the badge hidden.
					DateTime dt = DateTime.Parse(item.cDt);

					dt = dt - TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
					double hours = (DateTime.Now - dt).TotalHours;

					if (hours < 24)
					{
						go_NewImage.SetActive(true);
					}
				}
				catch
				{
					//ignored
				}
			}
		}
		else
		{
			go_LockImage.SetActive(false);
		}


		// A card with no positive exp_at gets no countdown, and its timer area is hidden.
		if (item.exp_at > 0)
		{
			updateProgressBarWithPercentage(item);
		}
		else
		{
			timerparent.SetActive(false);
		}

		if (item.bookmarked)
		{
			go_BookMarkImage.SetActive(true);
		}
		else
		{
			go_BookMarkImage.SetActive(false);
		}
	}

	/// <summary>
	/// exp_at, reduced_time and exp_origin are milliseconds, while the current timestamp is
	/// seconds. For example, exp_at 1,000,000,000,000 at timestamp 999,999,000 gives 1,000 seconds
	/// remaining. A past expiry leaves 0.
	/// </summary>
	public void updateProgressBarWithPercentage(Card cardData)
	{
		long new_expireAtTime = cardData.reduced_time;
		long old_expireAtTime = cardData.exp_at;

		long currentTimeStamp = GameManager.getInstance().apiHandler.GetCurrentTimeStamp();

		long remainingSeconds = Math.Max(0L, old_expireAtTime / 1000 - currentTimeStamp);

		if (cardExpireTime != null)
		{
			cardExpireTime.DestroyTime();
		}

		// Any previous timer is released before a new one is made, so one cell never drives two
		// timers.
		if (timerparent == null) return;
		timerparent.SetActive(true);

		if (cardExpireTime != null)
		{
			cardExpireTime.DestroyTime();
		}

		// Span between reduced_time and exp_origin, in seconds and made non-negative. For example,
		// a reduced_time of 10,000 and an exp_origin of 4,000 give 6 seconds.
		long rdExp = (new_expireAtTime - cardData.exp_origin) / 1000;
		totalTime = rdExp;
		totalTime = Mathf.Abs(totalTime);

		// If either expiry field is 0, the countdown is set to a single second instead of being
		// computed.
		if (old_expireAtTime == 0 || new_expireAtTime == 0)
		{
			remainingSeconds = 1;
			totalTime = 1;
		}

		cardExpireTime = Timer.Createtimer(remainingSeconds, null, cardData.c_id);
	}

	/// <summary>
	/// Passed to BigCardView as its a argument. Calling it rebuilds the countdown from the current
	/// item.
	/// </summary>
	public void UpdateTime()
	{
        updateProgressBarWithPercentage(item);
	}

	public void TapAction()
	{
        // While the trade tutorial can still show its duplicate-card step, taps are ignored.
        if (isInTrade && TradeTutorialController.instance != null)
        {
            if (TradeTutorialController.instance.CanShowTutorial(State.DuplicateCardSelect.ToString()))
            {
                return;
            }
        }


        var gameManager = GameManager.getInstance();
		gameManager.startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
		gameManager.soundManager.PlaySound(ESoundEffect.trade_card_select);
		gameManager.LoadPrefabAsync("Prefabs/Album/AlbumCardPanel", (bigCardObj) =>
		{
			var panel = Instantiate(Resources.Load("Prefabs/Album/AlbumCardPanel")) as GameObject;
			panel.transform.SetParent(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform, false);

			// These changes are written to the shared Card object, so other views holding it see
			// them too.
			item.haveIt = true;

			bool isExpiring = false;

			// A card counts as expiring when exp_at and reduced_time differ. For example, 5,000
			// and 3,000 give true, while equal values give false.
			if (Mathf.Abs(item.exp_at - item.reduced_time) > 0)
			{
				isExpiring = true;
			}

			if (item.card_count == 0)
				item.card_count = 1;

			// Unregistered users get the short SetData form, with no combo panel and no timer
			// callback.
			if (!gameManager.IsRegisteredUser())
				panel.GetComponent<BigCardView>().SetData(item, false, true);
			else
				panel.GetComponent<BigCardView>().SetData(item, false, isInTrade : isInTrade, showComboPanel : isExpiring,a:UpdateTime);
		});
	}

	/// <summary>
	/// Only flips the isFlipped flag and fires the animator trigger. The icons swap only when
	/// ChangeView runs.
	/// </summary>
	public void ShowFlipAnimation()
	{
		if (item == null)
			return;

		if (isFlipped)
		{
			animatorComponent.SetTrigger("Front");
			isFlipped = false;
		}
		else
		{
			animatorComponent.SetTrigger("Back");
			isFlipped = true;
		}
	}

	public void ChangeView()
	{
		if (!isFlipped)
		{
			playerFrontIcon.gameObject.SetActive(true);
			playerBackIcon.gameObject.SetActive(false);
		}
		else
		{
			playerFrontIcon.gameObject.SetActive(false);
			playerBackIcon.gameObject.SetActive(true);
		}
	}

	void Update()
	{
		if (cardExpireTime != null)
		{
			timerText.text = cardExpireTime.GetFormatedText();
		}
	}

	public void updatePercentage()
	{
	}

	/// <summary>
	/// Unlocked copies are selected and locked only if the controller allows it. Locked copies are
	/// reported to the controller and redrawn without changing their lock state here.
	/// </summary>
	public void OnTradeButtonAction()
	{
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.trade_card_select);

		if (TradeTutorialController.instance != null)
        {
            TradeTutorialController.instance.SetTutorialKey(State.DuplicateCardSelect.ToString());
            TradeTutorialController.instance.DisableTutorial();
        }

		if (!item.lock_status)
		{
			if (iSelectCell != null && iSelectCell.CanSelectCell(this))
			{
				iSelectCell.OnSelectCell(this, item.lock_status);
				ToggleButton();
			}
		}
		else if(iSelectCell != null)
		{
			iSelectCell.OnSelectCell(this, item.lock_status);
			Load(parentView, item, !isFlipped, true, iSelectCell, index, originalCard);
		}

        // If the tutorial is still showing and has reached its confirm step, the whole
        // consolidated view is closed through OkButton.
        if (TradeTutorialController.instance != null && TradeTutorialController.instance.IsShowingTutorial())
        {
            if (TradeTutorialController.instance.CanShowTutorial(State.CardConfirm.ToString()))
            {
                parentView.OkButton();
            }
        }
	}

	/// <summary>
	/// Toggles the lock on item and on originalCard.sameCards[index] together, so index must be a
	/// valid position in that list. Load then receives !isFlipped as its front flag, which keeps
	/// the face that is currently showing.
	/// </summary>
	public void ToggleButton()
	{
		if (!item.lock_status)
		{
			item.lock_status = true;
			item.lock_undr = "trade";
			originalCard.sameCards[index].lock_status = true;
            originalCard.sameCards[index].lock_undr = "trade";
        }
		else
		{
			item.lock_status = false;
			item.lock_undr = string.Empty;
			originalCard.sameCards[index].lock_status = false;
            originalCard.sameCards[index].lock_undr = string.Empty;
        }

		Load(parentView, item, !isFlipped, true, iSelectCell, index, originalCard);
	}
}
