/*
 * Shows one card in a full-screen detail panel. SetData fills the panel from a Card and picks one
 * of two layouts. A missing card gets an overlay, a wishlist toggle, and a trade-or-chase button
 * decided by a server chase query. An owned card gets a bookmark toggle, and a lock hides its
 * trade and share buttons. When the card has an expiry, SetData also starts an energy countdown
 * that Update redraws every frame from the shared progresstimer and totaltime. The combo panel
 * loads power-up counts, and ApplyPowerUp spends one to shorten the countdown. Server callbacks
 * are queued back onto the main thread, and dragging the panel down far enough closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using SendBirdSDK;

/// <summary>
/// Implements the drag interfaces so the panel can be pulled downward to dismiss it or snapped back
/// when released early.
/// </summary>
public class BigCardView : PaniniBase, IDragHandler, IBeginDragHandler, IEndDragHandler {
	public Animator animatorComponent;
	public Image playerIcon;
	public GameObject overlay;
	public Text cardGlobalCountText, cardMyCountText, centerCardCountText;
	public GameObject tradeButton, shareButton, bookMarkActive, bookMarkInActive,wishListActive, wishListInActive;
	public CardBackView cardBackView;
	public GameObject playerFrontObject, playerBackObject;
	public GameObject tradeImage, chaseImage;
	/// <summary>
	/// Records which face FlipAction will animate to next; false means the front is showing.
	/// </summary>
	bool isFlipped=false;
	public GameObject shineObject;
	/// <summary>
	/// Cached in Awake and fetched again in SetData, so handlers can use it even if SetData runs
	/// before Awake finishes.
	/// </summary>
	GameManager gameManager;

	public Text timePercentage;
	public Image Progress;

	public Text c_timePercentage;
	public Image c_Progress;
	/// <summary>
	/// Full length of the energy countdown in seconds, set by SetData; 0 means no countdown, and
	/// Update then skips the division that uses it.
	/// </summary>
	public float totaltime;

	Card _item;
	/// <summary>
	/// When non-null, TradeButtonAction opens a direct trade with this user instead of the general
	/// trade screen.
	/// </summary>
	BidUserDetails _directTradeUserInfo;
    /// <summary>
    /// Set only when the chase query returns at least one pack; it switches TradeButtonAction to
    /// opening the store.
    /// </summary>
    bool canChase;


    public GameObject combosPanel;
    public GameObject[] energyElements;
    public GameObject applypoweranim;
    public GameObject animoOverLay;
    /// <summary>
    /// The power-up picked in SelectedEnergyBarSelected; ApplyPowerUp and applyPoweranim read it
    /// after the confirmation alert.
    /// </summary>
    EnergyManager selectedPower;
    /// <summary>
    /// Optional fill image passed into SetData; Update mirrors the progress value onto it.
    /// </summary>
    Image smallCardView = null;
    /// <summary>
    /// Indexed by the int value of PowerType, so its order must match that enum.
    /// </summary>
    public Sprite[] powerupicons;

    /// <summary>
    /// Countdown object created in SetData, with its fill ratio read in Update; it is destroyed
    /// before a replacement is made and again in OnDestroy.
    /// </summary>
    public Timer progresstimer;

    /// <summary>
    /// Cached card-back data, so PopulateCardBack asks the server only until one request succeeds.
    /// </summary>
    CardBackDetail cardBackDetail;

	protected override void Awake () {
		base.Awake();
		gameManager = GameManager.getInstance();
		PresentModelViewController();
	}

	protected override void Start () {
		base.Start();
		// Refreshes the combo counts whenever a power-up is bought; OnDestroy removes this handler
		// so GameManager does not keep calling a destroyed view.
		GameManager.getInstance().powerUpPerchased += getAllcombosUserHave;
	}

    protected override void OnDestroy () {
        base.OnDestroy();
        GameManager.getInstance().powerUpPerchased -= getAllcombosUserHave;
        if (progresstimer != null) {
            progresstimer.DestroyTime();
        }
    }


    /// <summary>
    /// Fills every widget from the card and must run before any button handler, since they all read
    /// _item. The passed showComboPanel value is overridden below, so the combo panel depends only
    /// on the card.
    /// </summary>
    public void SetData (Card item, bool showCardBackDirect, bool isInTrade, BidUserDetails directTradeUserInfo = null, bool showComboPanel=false, Image cardTime = null, System.Action a = null) {
		gameManager = GameManager.getInstance();
		_item = item;
		_directTradeUserInfo = directTradeUserInfo;
        smallCardView = cardTime;
        gameManager.soundManager.PlaySound(ESoundEffect.card_Popup);
        updatetime = a;
        rootTransform  = transform.root.GetComponent<RectTransform>();
        tradeButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("Trade");

        // The combo panel is shown only for an owned card with an expiry, e.g. exp_at > 0 and
        // haveIt true; any other case hides it.
        if (item.exp_at > 0) {
            showComboPanel = true;
        }
        else {
            showComboPanel = false;
        }
        if (!item.haveIt) {
            showComboPanel = false;
        }
        if (!item.haveIt) {
			overlay.SetActive(true);
			tradeButton.SetActive(true);
            // Asks the server which packs could contain this missing card; a non-empty result
            // turns the trade button into a chase button.
            gameManager.apiHandler.ChaseCard(true, _item.colId, string.Empty, string.Empty, (isSuccess, packs) => {
                UnityMainThreadDispatcher.Instance().Enqueue(() => {
                    // Unity's overloaded equality makes a destroyed view compare equal to null, so
                    // a late reply does not touch freed widgets.
                    if(this == null)
                        return;
                    if (isSuccess && packs != null && packs.Count > 0) {
                        tradeButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("chasecard").ToUpper();
                        canChase = true;
                        tradeImage.SetActive(false);
                        chaseImage.SetActive(true);
                    }
                    else {
                        tradeButton.GetComponentInChildren<Text>().text = LocalizationManager.Instance.GetText("Trade");
                        tradeImage.SetActive(true);
                        chaseImage.SetActive(false);
                    }
                });
            });

			if (item.wishIt) {
				wishListActive.SetActive(true);
				wishListInActive.SetActive(false);
            }
            else {
				wishListInActive.SetActive(true);
				wishListActive.SetActive(false);
            }

            // Opening straight on the back is honoured only for missing cards; owned cards show
            // the back through FlipAction.
            if (showCardBackDirect) {
				playerFrontObject.SetActive(false);
				playerBackObject.SetActive(true);
				overlay.SetActive(false);
				PopulateCardBack();
			}
		}

        else {
			overlay.SetActive(false);
            if (item.bookmarked) {
                bookMarkActive.SetActive(true);
                bookMarkInActive.SetActive(false);
            }
            else {
                bookMarkActive.SetActive(false);
                bookMarkInActive.SetActive(true);
            }
            // A locked owned card cannot be traded or shared, so both buttons are hidden.
            if(item.lock_status) {
                tradeButton.SetActive(false);
                shareButton.SetActive(false);
            }
		}

        DownloadImage();
        // A limit of "99999" is treated as unlimited, so only the user's own count is shown;
        // otherwise sNo 12 with lmt "500" shows "12/500".
        if (_item.lmt == "99999") {
            centerCardCountText.text = string.Empty;
            cardMyCountText.text = _item.card_count.ToString();
            cardGlobalCountText.text = string.Empty;
        }
        else {
			centerCardCountText.text = _item.sNo + "/" + _item.lmt;
			cardMyCountText.text = _item.card_count.ToString();
			cardGlobalCountText.text = _item.lmt.ToString();

		}

        // Inside a trade flow, every action button and toggle is hidden regardless of ownership.
        if (isInTrade) {
			tradeButton.SetActive(false);
            shareButton.SetActive(false);
            bookMarkActive.SetActive(false);
            bookMarkInActive.SetActive(false);
            wishListActive.SetActive(false);
            wishListInActive.SetActive(false);
        }
		// A locked card shows its bookmark state again, even when isInTrade hid both icons just
		// above.
		if (_item.lock_status) {
			if (_item.bookmarked) {
				bookMarkActive.SetActive (true);
			}
			else {
				bookMarkInActive.SetActive (true);
			}
		}

		gameManager.stopLoadingSpinner();
        if (_item.exp_at > 0) {
            long a1 = _item.reduced_time;
            long a2 = _item.exp_at;
            long t = gameManager.apiHandler.GetCurrentTimeStamp();
            // exp_at is in milliseconds and the timestamp in seconds, hence the /1000. For
            // example, exp_at 5,000,000 and t 3,600 give 5000 - 3600 = 1400 seconds left; Abs
            // keeps the result positive.
            long totalt = (long)Mathf.Abs(((a2/1000) - t));
            // Destroying the old timer first keeps a reused view from running two countdowns.
            if (progresstimer != null) {
                progresstimer.DestroyTime();
            }
            progresstimer = Timer.Createtimer(totalt, null, _item.c_id, true);
            // Full countdown span in seconds. For example, reduced_time and exp_origin 7,200,000
            // ms apart give totaltime 7200.
            totaltime = Mathf.Abs(( a1 - _item.exp_origin))/1000;
        }
        else {
            totaltime = 0;
        }

        combosPanel.SetActive(showComboPanel);
        if (showComboPanel) {
            getAllcombosUserHave();
            DisableAllglow();
        }

        AnalyticsManager.FirePage("CARD_DETAILS");
        AnalyticsManager.FireActivity("CardDetails");
    }

	/// <summary>
	/// Shows the cached thumbnail if present, otherwise downloads it; for owned cards it then
	/// requests the full image, which replaces the thumbnail when it arrives. The shine effect
	/// stays on until a sprite is set.
	/// </summary>
	void DownloadImage () {
		shineObject.SetActive(true);
		string localPath = Application.temporaryCachePath + "/TBImages/" + Path.GetFileName(_item.thmb_img);
		if (Utils.FileExist(localPath, Path.GetFileName(_item.thmb_img))) {
			if (playerIcon != null) {
				playerIcon.sprite = GameManager.getInstance().CreateSprite(localPath, Path.GetFileName(_item.thmb_img));
				shineObject.SetActive(false);
			}
		}
		else {
			// Skips the download when there is no thumbnail URL, leaving the shine effect running.
			if (!String.IsNullOrEmpty(_item.thmb_img))
				GameManager.getInstance().DownloadFile(_item.thmb_img, Application.temporaryCachePath + "/TBImages", Path.GetFileName(_item.thmb_img), QueuePriority.High, null, sprite => {
					if (playerIcon != null && sprite != null) {
						playerIcon.sprite = sprite;
						shineObject.SetActive(false);
					}
				});
		}

        // Full-size art is fetched only for owned cards and stored separately from thumbnails.
        if (!String.IsNullOrEmpty(_item.img) && _item.haveIt == true) {
            gameManager.DownloadFile(_item.img, Application.temporaryCachePath + "/BigCards", Path.GetFileName(_item.img), QueuePriority.High, null, sprite => {
                if (playerIcon != null) {
                playerIcon.sprite = sprite;
                shineObject.SetActive(false);
                }
            });
        }
	}


	/// <summary>
	/// Redraws both progress bars each frame. With totaltime 7200 and currenttime 1800, p = |1 -
	/// 0.25| = 0.75, so the bar shows 75% in blue and the timer text is visible.
	/// </summary>
	void Update () {
        if (progresstimer != null && totaltime != 0) {
            float p = Mathf.Abs(progresstimer.currenttime / totaltime);
            p = Mathf.Abs(1 - p);
            c_Progress.fillAmount = p;
            Progress.fillAmount = p;
            timePercentage.text = Mathf.CeilToInt(p * 100) + "%";
            c_timePercentage.text = progresstimer.GetFormatedText();

            if (smallCardView != null) {
                smallCardView.fillAmount = p;
            }

            Progress.color =Color.blue;
            c_timePercentage.transform.parent.gameObject.SetActive(true);
        }
        else {
            Progress.fillAmount = 1;
            c_Progress.fillAmount = 1;
            c_Progress.color = Color.green;
            Progress.color = Color.green;
            timePercentage.text = "100%";
            c_timePercentage.transform.parent.gameObject.SetActive(false);
        }
		
	}

	
	/// <summary>
	/// A chase-mode card opens the store popup for its collection. Otherwise, registered users are
	/// sent into a trade, and this view is destroyed afterwards.
	/// </summary>
	public void TradeButtonAction () {
        gameManager.soundManager.PlaySound(ESoundEffect.trade_card_select);
        if (canChase) {
            Dictionary<string, object> attributes = new Dictionary<string, object>();
            attributes.Add("VisitThrough", "ClickOnChase");
            AnalyticsManager.FireAnalyticsEvent("VisitStore", attributes);

			var instance = GameManager.getInstance();
			instance.storeDriven = "ClickOnChase";
			instance.ShowPopUp(_item.colId, true);
        }
		else {
                string text;
            // Unregistered users get a warning and stay on this view.
            if (!gameManager.IsRegisteredUser()) {
                text = LocalizationManager.Instance.GetText("OnlyRegisteredUsers") + "!!";
                GameManager.getInstance().CreateOnboardingAlert(LocalizationManager.Instance.GetText("Warning").ToUpper(), text, false);
                return;
            }

            if (_directTradeUserInfo == null) {
				// Already on the trade screen: reuse that controller rather than switching scenes.
				if (UIManager.Instance.GetCurrentScreenID() == ScreenId.Trade) {
                    TradeViewController tradeScreen = UIManager.Instance.CurrentView.GetComponent<TradeViewController>();
					if (tradeScreen != null) {
						UIManager.Instance.DismissAllSubviews();
						tradeScreen.Initialize(1, string.Empty, null, new List<Card>{ _item});
					}
                }
                else {
					Hashtable cardDetails = new Hashtable();
					// Opens the trade scene on tab 2; an owned card goes in as a proposed card, a
					// missing one as a preferred card.
					cardDetails.Add("loadTab", 2);
					if (_item.haveIt) {
						cardDetails.Add("proposedCards", new List<Card>{ _item});
					}
                    else {
						cardDetails.Add("preferredCards", new List<Card>{ _item});
					}
					gameManager.sceneController.SwitchScene(SceneType.TradeScene, cardDetails);
				}
			}
            else {
				// Direct trade: the card is placed in the proposed or preferred list of the given
				// user before the trade panel is initialized.
				GameObject _newView = GameManager.getInstance().CreateSubView("Prefabs/Views/OpenTradePanel",0,null,true);
				TradeCreateViewController tradecreatescreen = _newView.transform.GetComponentInChildren<TradeCreateViewController>();
				if (_item.haveIt) {
                    _directTradeUserInfo.proposed_cards = new List<Card>{ _item};
				}
                else {
                    _directTradeUserInfo.preferedCards = new List<Card>{ _item};
				}
                tradecreatescreen.Initialize(_directTradeUserInfo, ETradeType.Direct);
			}
			// Reached only through the trade branches; the chase and unregistered branches return
			// or finish without destroying the view.
			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// Requests card-back details only while none are cached. A failed reply is still passed to
	/// SetView but not cached, so the next flip asks again.
	/// </summary>
	void PopulateCardBack () {
        if(cardBackDetail == null && gameManager != null) {
            gameManager.apiHandler.GetCardBackDetail(true,_item.cmId.ToString(),(isSuccess, detail) => {
                if(this != null) {
                    UnityMainThreadDispatcher.Instance().Enqueue(() => {
                        if (isSuccess) {
                            cardBackDetail = detail;
                        }
                        cardBackView.SetView(detail, _item);
                    });
                }
            });
		}
	}


	/// <summary>
	/// Chooses the share message by ownership and tags the analytics event with the current scene
	/// as its source.
	/// </summary>
	public void ShareButtonAction () {

        if (_item.haveIt) {
			NativeShare.Instance.ShareScreenshotWithText(LocalizationManager.Instance.GetText ("ShareURLMessage") + "\nApp Store: https://itunes.apple.com/us/developer/app-maker/id0000000000?mt=8\nPlay Store: https://play.google.com/store/apps/developer?id=App%20Maker&hl=en");
        }
        else {
            NativeShare.Instance.ShareScreenshotWithText(LocalizationManager.Instance.GetText ("ChaseURLMessage") + "\nApp Store: https://itunes.apple.com/us/developer/app-maker/id0000000000?mt=8\nPlay Store: https://play.google.com/store/apps/developer?id=App%20Maker&hl=en");
        }
        Dictionary<string, object> attributes = new Dictionary<string, object>();
        if(GameManager.getInstance().sceneController.CurrentScene.Equals(SceneType.CardHunterUnity))
            attributes.Add("From", "CardHunter");
        else
            attributes.Add("From", "PacksHave");
        attributes.Add("CardName", _item.nm);
        attributes.Add("CardId", _item.cmId);
        AnalyticsManager.FireAnalyticsEvent("ShareCard", attributes);
    }

	/// <summary>
	/// For missing cards, toggles the wishlist; for owned cards, toggles the bookmark. Local state,
	/// the icons and the GameManager event change before the request, and a failed request does not
	/// undo them.
	/// </summary>
	public void BookMarkButtonAction () {
        gameManager.soundManager.PlaySound(ESoundEffect.button_tap);
        if (!_item.haveIt) {
			if (!_item.wishIt) {
				_item.wishIt = true;
				wishListActive.SetActive (true);
				wishListInActive.SetActive (false);
                gameManager.WishListAction?.Invoke(true, _item);
				gameManager.apiHandler.WishlistUserCard(true,_item.cmId, isSuccess => {
                    UnityMainThreadDispatcher.Instance().Enqueue(() => {
                        if (isSuccess && this != null) {
                            Dictionary<string, object> attributes = new Dictionary<string, object>();
                            attributes.Add("Action", "Add");
                            attributes.Add("CardMetaId", _item.cmId);
                            AnalyticsManager.FireAnalyticsEvent("WishList", attributes);
                        }
                    });
                });
			}
            else {
            	// Removal falls back to _id when the card has no cmId.
            	var cardMetaId = _item.cmId;

	            if(string.IsNullOrEmpty(cardMetaId))
	            	cardMetaId = _item._id;
			
				_item.wishIt = false;
				wishListActive.SetActive (false);
				wishListInActive.SetActive (true);
                gameManager.WishListAction?.Invoke(false, _item);
				gameManager.apiHandler.RemoveWishlistUserCard(true, cardMetaId, isSuccess => {
                    UnityMainThreadDispatcher.Instance().Enqueue(() => {
                        if (isSuccess && this != null) {
                            Dictionary<string, object> attributes = new Dictionary<string, object>();
                            attributes.Add("Action", "Remove");
                            attributes.Add("CardMetaId", _item.cmId);
                            AnalyticsManager.FireAnalyticsEvent("WishList", attributes);
                        }
                    });
                });
			}
		}
        else {
			if (_item.bookmarked) {
				bookMarkActive.SetActive(false);
				bookMarkInActive.SetActive(true);
				_item.bookmarked = false;
                gameManager.BookMarkAction?.Invoke(false, _item);
				// Bookmarks are keyed by c_id, while wishlist calls use cmId.
				gameManager.apiHandler.RemoveBookmarkUserCard(true, _item.c_id, isSuccess => {
                    UnityMainThreadDispatcher.Instance().Enqueue(() => {
                        if (isSuccess && this != null) {
                            Dictionary<string, object> attributes = new Dictionary<string, object>();
                            attributes.Add("Action", "Remove");
                            attributes.Add("CardMetaId", _item.cmId);
                            AnalyticsManager.FireAnalyticsEvent("Bookmark", attributes);
                        }
                    });
                });
			}
            else {
				_item.bookmarked = true;
				bookMarkActive.SetActive(true);
				bookMarkInActive.SetActive(false);
                gameManager.BookMarkAction?.Invoke(true, _item);
				gameManager.apiHandler.BookMarkUserCard(true, _item.c_id, isSuccess => {
                    UnityMainThreadDispatcher.Instance().Enqueue(() => {
                        if (isSuccess && this != null) {
                            Dictionary<string, object> attributes = new Dictionary<string, object>();
                            attributes.Add("Action", "Add");
                            attributes.Add("CardMetaId", _item.cmId);
                            AnalyticsManager.FireAnalyticsEvent("Bookmark", attributes);
                        }
                    });
                });
			}
		}
	}

	public void CloseAction () {
		DismissModelViewController();
	}

    /// <summary>
    /// Only owned cards flip. The first flip to the back enables the animator and loads the back
    /// details.
    /// </summary>
    public void FlipAction () {
        gameManager.soundManager.PlaySound(ESoundEffect.store_card_flip);
        if (_item.haveIt) {
            if(isFlipped) {
                animatorComponent.Play("AlbumCard_FlipFront_anim");
                isFlipped = false;
            }
            else {
                animatorComponent.enabled = true;
                animatorComponent.Play ("AlbumCard_FlipBack_anim");
                isFlipped = true;
                PopulateCardBack ();
            }
        }
	}
    /// <summary>
    /// Screen-space y of the pointer at drag start and end, compared in OnEndDrag.
    /// </summary>
    float startPointY;
    float endPointY;

    public void OnDrag (PointerEventData eventData) {
        OnMoveDown (eventData.pressEventCamera);
    }

    public void OnBeginDrag (PointerEventData eventData) {
        startPointY = eventData.position.y;
        OnStartMoveDown (eventData.pressEventCamera);
    }

    public void OnEndDrag (PointerEventData eventData) {
        gameManager.soundManager.PlaySound(ESoundEffect.swipe_cards_album);
        endPointY = eventData.position.y;
        // A drag must end more than 60 pixels lower to close. For example, a start at 800 and end
        // at 700 gives -100 and closes; an end at 760 gives -40 and snaps back.
        if(endPointY - startPointY < -60) {
            CloseAction ();
        }
        else {
            OnEndMoveDown ();
        }
    }

    /// <summary>
    /// Clears all glows, then ignores the tap when the card has no running countdown. Otherwise it
    /// highlights the chosen power-up and asks for confirmation before ApplyPowerUp runs.
    /// </summary>
    public void SelectedEnergyBarSelected (EnergyManager energy) {
        DisableAllglow();
        
        if (_item.exp_at == 0 || _item.reduced_time ==0) {
            return;
        }

        energy.transform.Find("PowerFrame/FrameGlow").gameObject.SetActive(true);
        selectedPower = energy;
        AlertModel model = new AlertModel();
        model.alertType = AlertType.Confirmation;
        // The prompt includes the power-up's reduction in hours.
        model.description = LocalizationManager.Instance.GetText("YouareAboutToBoostTheEnergy")+" " + energy.timeToReduce + " "+ LocalizationManager.Instance.GetText("HoursSetToProceed")+"? ";
        model.buttonTitles.Add(LocalizationManager.Instance.GetText("keyCancel").ToUpper());
        model.buttonTitles.Add(LocalizationManager.Instance.GetText("Ok").ToUpper());
        model.buttonTapped = isYesButtonPressed => {
            if (isYesButtonPressed) {
                ApplyPowerUp();
            }
        };
        model.title = LocalizationManager.Instance.GetText("Confirmation").ToUpper();
        model.path = "Prefabs/Alerts/AlertView";
        UIManager.Instance.alertViewController.CreateAlert(model);

    }

    void DisableAllglow () {
        for (int i = 0; i < energyElements.Length; i++) {
            energyElements[i].transform.Find("PowerFrame/FrameGlow").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sends one unit of the selected power-up for this card. On success, it shortens the timer and
    /// expiry, clears an expired countdown, plays the animation, and refreshes dependent views.
    /// </summary>
    void ApplyPowerUp () {

        GameManager.getInstance().startLoadingSpinner(UIManager.Instance.UINatigationController.topPanel.transform.parent);
        ComboSelectedCards selectedCards = new ComboSelectedCards();

        CombocardsAttribute energyCard = new CombocardsAttribute();
        energyCard.c_id = _item.c_id;
        // GetEnergyCount returns 1 only for the matching type, so exactly one of bars, boost and
        // jucs is 1.
        energyCard.bars = GetEnergyCount(selectedPower,PowerType.bars);
        energyCard.boost = GetEnergyCount(selectedPower, PowerType.boost);
        energyCard.jucs = GetEnergyCount(selectedPower, PowerType.jucs);
        selectedCards.attributes.Add(energyCard);
        GameManager.getInstance().apiHandler.Applybartocard(true,JsonUtility.ToJson(selectedCards),(isSuccess) => {
            if (isSuccess) {
                progresstimer.DecreaseTime(selectedPower.timeToReduce);
                // Hours become milliseconds; a 2-hour power-up subtracts 7,200,000 from exp_at.
                _item.exp_at -= ((selectedPower.timeToReduce) * 1000*60*60);
                var t = GameManager.getInstance().apiHandler.GetCurrentTimeStamp();
                // Seconds are scaled to milliseconds so they can be compared with exp_at.
                long ct = (long)t * 1000;
                // If the expiry is now in the past, all three time fields are zeroed, which later
                // makes SelectedEnergyBarSelected refuse further power-ups.
                if (_item.exp_at < ct) {
                    _item.exp_at = 0;
                    _item.reduced_time = 0;
                    _item.exp_origin = 0;
                    DisableAllglow();
                }
                StartCoroutine(applyPoweranim());

                if(updatetime != null) {
                    updatetime();
                }
                // Refreshes the arena power-up list and revive count only when those views exist.
                if(frame8.ScrollRectItemsAdapter.GridExample.ArenaComboPowerUpView.instance != null) {
                   frame8.ScrollRectItemsAdapter.GridExample.ArenaComboPowerUpView.instance.getAllcombosUserHave(false);

                    if (Arena_Manger.instance != null) {
                        Arena_Manger.instance.arenaViews.ReviveCardCount();
                    }
                }
                getAllcombosUserHave();
                
            }
            // The spinner stops whether or not the request succeeded.
            GameManager.getInstance().stopLoadingSpinner();
        });
    }

    int GetEnergyCount (EnergyManager e, PowerType p) {
        if (e.powerType == p) {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Shows the applied power-up's icon with a sound for 3 seconds behind an overlay, then hides
    /// both; nothing runs if the animation object is not assigned.
    /// </summary>
    public IEnumerator applyPoweranim () {
        if (applypoweranim != null) {
            animoOverLay.SetActive(true);
            AudioClip sfx_clip = Resources.Load<AudioClip>("Audio/sfx_arena_energy applied");
            ATSoundManager.Instance.PlaySound(null, sfx_clip, false, 0);
            applypoweranim.SetActive(true);
            applypoweranim.transform.Find("PowerUp_Icon/logo").GetComponent<Image>().sprite = powerupicons [(int)selectedPower.powerType];
            yield return new WaitForSeconds(3);
            applypoweranim.SetActive(false);
            animoOverLay.SetActive(false);
        }
    }

    /// <summary>
    /// Fetches power-up stock and writes it into the three slots: index 0 takes b, 1 takes j, 2
    /// takes bt. Each slot gets its hours-to-reduce and its count. Any exception, e.g. from a null
    /// reply, is only logged.
    /// </summary>
    public void getAllcombosUserHave (bool updateAction = true) {
        GameManager.getInstance().apiHandler.getPOwerUpBoosts(true,(isSuccess,powerData) => {
            try {
				energyElements[0].GetComponent<EnergyManager>().timeToReduce = powerData.data.b_t;
				energyElements[1].GetComponent<EnergyManager>().timeToReduce = powerData.data.j_t;
				energyElements[2].GetComponent<EnergyManager>().timeToReduce = powerData.data.bt_t;

				UpdateEnergyTest(energyElements[0], powerData.data.b);
                UpdateEnergyTest(energyElements[1], powerData.data.j);
                UpdateEnergyTest(energyElements[2], powerData.data.bt);
            }
            catch (Exception ex) {
                Debug.Log(ex);
            }
          
        });
    }

    /// <summary>
    /// With stock, the slot is clickable and shows its count tag; with 0 or less, it shows a buy
    /// button and cannot be clicked.
    /// </summary>
    private void UpdateEnergyTest (GameObject enerygy,int count ) {
        if (count > 0) {
            enerygy.transform.Find("BuyButton").gameObject.SetActive(false);
            enerygy.GetComponent<Button>().interactable = true;
            enerygy.transform.Find("PowerFrame/Tag").gameObject.SetActive(true);
            enerygy.transform.Find("PowerFrame/Tag").GetChild(0).gameObject.GetComponent<Text>().text = count.ToString();
        }
        else {
            enerygy.transform.Find("BuyButton").gameObject.SetActive(true);
            enerygy.transform.Find("PowerFrame/Tag").gameObject.SetActive(false);
            enerygy.GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// Opens the combo purchase popup on the current scene's top canvas.
    /// </summary>
    public void MovetoStore () {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_popup);
        var canvasTr = UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform;
        GameObject _newView = (GameObject)Instantiate(Resources.Load("Prefabs/Views/ComboPopUPPanel"), canvasTr, false);
    }

    #region card drag
    /// <summary>
    /// Callback from SetData, invoked after a successful power-up so the caller can refresh its own
    /// display.
    /// </summary>
    System.Action updatetime;
    /// <summary>
    /// Records the panel position and the pointer's world point at drag start, which OnMoveDown
    /// measures against. It replaces the rootTransform set in SetData with this panel's own
    /// RectTransform.
    /// </summary>
    private void OnStartMoveDown (Camera camera) {
        startPosition = this.gameObject.transform.position;
        rootTransform = this.gameObject.transform as RectTransform;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rootTransform, Input.mousePosition, camera, out deltaMovement);
    }

    /// <summary>
    /// The new y is the pointer's world offset since drag start minus the start y. It is applied
    /// only when negative, and x and z are left unchanged.
    /// </summary>
    private void OnMoveDown (Camera camera) {
        Vector3 curMoveMouse;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rootTransform, Input.mousePosition, camera, out curMoveMouse);
        Vector3 curMoveMouseDelta = curMoveMouse - deltaMovement;
        Vector3 curmovePanel = this.gameObject.transform.position;
        curmovePanel.y = curMoveMouseDelta.y - startPosition.y;
        if (curmovePanel.y < 0) {
            this.gameObject.transform.position = curmovePanel;
        }
    }

    /// <summary>
    /// Snaps the panel back when a drag ends short of the close threshold.
    /// </summary>
    private void OnEndMoveDown () {
        this.gameObject.transform.position = startPosition;
    }

    Vector3 startPosition;
    Vector3 deltaMovement;
    private RectTransform rootTransform;

    /// <summary>
    /// Converts the drag vector to a heading from 0 to 360 degrees and maps it to one of eight
    /// 45-degree sectors centred on the axes. For example, (10,10) gives 45° and SWIPE_RIGHT_TOP,
    /// while (0,-5) gives -90, which becomes 270 and SWIPE_BOTTOM.
    /// </summary>
    private SwipeDirection GetSwipeDirection (Vector2 touchStartPoint, Vector2 touchEndPoint) {
        Vector2 m_DeltaLocation = touchEndPoint - touchStartPoint;
        float heading = Mathf.Atan2(m_DeltaLocation.y, m_DeltaLocation.x) * Mathf.Rad2Deg;
        if (heading < 0)
            heading = 360 + heading;

        SwipeDirection m_SattleTouchDirection = SwipeDirection.SWIPE_INVALID;

        if (heading < 22.5f || heading >= 337.5f) {
            m_SattleTouchDirection = SwipeDirection.SWIPE_RIGHT;
        }
        else if (heading < 67.5f && heading >= 22.5f)
        {
            m_SattleTouchDirection = SwipeDirection.SWIPE_RIGHT_TOP;
        }
        else if (heading < 112.5f && heading >= 67.5f)
        {
            m_SattleTouchDirection = SwipeDirection.SWIPE_TOP;
        }
        else if (heading < 157.5f && heading >= 112.5f)
        {
            m_SattleTouchDirection = SwipeDirection.SWIPE_LEFT_TOP;
        }
        else if (heading < 202.5f && heading >= 157.5f)
        {
            m_SattleTouchDirection = SwipeDirection.SWIPE_LEFT;
        }
        else if (heading < 247.5f && heading >= 202.5f)
        {
            m_SattleTouchDirection = SwipeDirection.SWIPE_LEFT_BOTTOM;
        }
        else if (heading < 292.5f && heading >= 247.5f)
        {
            m_SattleTouchDirection = SwipeDirection.SWIPE_BOTTOM;
        }
        else if (heading < 337.5f && heading >= 292.5f)
        {
            m_SattleTouchDirection = SwipeDirection.SWIPE_RIGHT_BOTTOM;
        }
        return m_SattleTouchDirection;
    }
    #endregion
}
