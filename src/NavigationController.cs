/*
 * Tracks the app's current full screen and a stack of sub-screens layered inside it. LoadScreen
 * records the screen at once but builds its view asynchronously through a coroutine run on
 * UIManager, so currentView changes only after the prefab has loaded. Sub-screens load
 * synchronously, are parented under currentView and pushed on their own stack. GoToPreviousScreen
 * and DismissAllSubviews pop them, destroy them and notify currentView. topPanel is used
 * throughout: its left button switches between Back and Home, and it receives the localized
 * titles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NavigationController
{
	/// <summary>
	/// Set when a screen's prefab finishes loading; sub-screens are parented to it and it receives
	/// their lifecycle callbacks.
	/// </summary>
	public BaseView currentView;
	Transform parentTransform;
	public TopPanel topPanel;
	public Transform topCanvasTrans;
	/// <summary>
	/// Holds at most one record, because LoadScreen replaces the top entry instead of stacking, so
	/// it reflects only the current screen.
	/// </summary>
	Stack<ScreenDetail> _screenViewStack = new Stack<ScreenDetail>();
	/// <summary>
	/// Sub-screen objects; the top entry is the one being shown and the bottom entry sits directly
	/// on currentView.
	/// </summary>
	public Stack<GameObject> _subScreenViewStack = new Stack<GameObject>();
	public TransitionAnimation transitionAnimation;
    
    /// <summary>
    /// Returns the transition's IsTransisionComplete value as it is, and false while no transition
    /// has been created.
    /// </summary>
    public bool IsTransitionRunning
    {
        get
        {
            if (transitionAnimation == null)
            {
                return false;
            }
            return transitionAnimation.IsTransisionComplete;
        }
       
    }

    public void TransitionCompleted() {
        currentView.LoadingAnimationCompleted();
	}
    public BaseView CurrentView
    {
        get { return currentView; }
    }
	/// <summary>
	/// Reports the recorded screen even while its view is still loading, and None before the first
	/// LoadScreen or after LogoutViews.
	/// </summary>
	public ScreenId GetCurrentScreenID()
	{
		if (_screenViewStack.Count > 0)
		{
			ScreenDetail screenDetails = _screenViewStack.Peek(); //Top most object in stack will be last Screen
			return screenDetails.ScreenId;
		}
		return ScreenId.None;
	}

	public int GetSubviewCount()
	{
		return _subScreenViewStack.Count;
	}

	/// <summary>
	/// Hides the current top sub-screen first when canDisbleParent is true, then builds the new
	/// one; index counts from the end of currentView's children.
	/// </summary>
	public GameObject LoadSubScreen(string fullPath, int index, Hashtable viewData,bool canDisbleParent)
	{
		if (_subScreenViewStack.Count > 0)
		{
			if(canDisbleParent)
			{
				GameObject _obj = _subScreenViewStack.Peek(); //To disable last loaded view
				_obj.SetActive(false);
			}
		}
		
		return LoadSubScreenPrefab(fullPath, index, viewData,canDisbleParent);
	}
    /// <summary>
    /// Loads the screen based on viewid.
    /// </summary>
    /// <param name="viewID">View Id, enum is declared in ScreenId</param>
    /// <param name="fullPath">Full path of view prefab in "Prefabs/"</param>
    /// <param name="viewdata">Any additional data that is to be passed, can be null</param>
    /// <param name="parent">Parent Transform</param>
    public void LoadScreen(ScreenId viewID, string fullPath, Hashtable viewdata,  Transform parent,  TopPanel _topPanel, Action<BaseView> callback)
	{
		// The passed panel replaces the stored one before SetTitle runs, so the title is written
		// to the new panel.
		topPanel = _topPanel;
        SetTitle(viewID);
		if (_screenViewStack.Count > 0)
		{
            
			ScreenDetail screenDetails = _screenViewStack.Peek(); //Top most object in stack will be last Screen
			// Requesting the screen already on record loads nothing; only the panel and title are
			// refreshed.
			if (screenDetails.ScreenId != viewID)
			{
                LoadScreen(fullPath, viewdata,  parent, callback);
				ScreenDetail detail = new ScreenDetail();
				detail.Path = fullPath;
				detail.Data = viewdata;
				detail.ScreenId = viewID;
				// Popping before pushing keeps the stack at one entry, so the previous screen's
				// record is discarded and cannot be returned to.
				_screenViewStack.Pop();
				_screenViewStack.Push(detail);
            }
		}
		else
		{
            
            LoadScreen(fullPath,  viewdata,  parent, callback);
			ScreenDetail detail = new ScreenDetail();
			detail.Path = fullPath;
			detail.Data = viewdata;
			detail.ScreenId = viewID;
			_screenViewStack.Push(detail);

           
        }
    }

	/// <summary>
	/// Starts the load and returns at once; the callback fires with the new view after the prefab
	/// is instantiated under parent.
	/// </summary>
	private void LoadScreen(string fullPath, Hashtable viewdata, Transform parent, Action<BaseView> callback)
	{
		UIManager.Instance.StartCoroutine(LoadAsyncPrefab(fullPath, (GameObject) => 
		{
			GameObject obj = GameObject.Instantiate(GameObject);
			obj.transform.SetParent(parent, false);

			currentView = obj.GetComponent<BaseView>();
			currentView.UINavigationController = this;
			currentView.SceneHandler = GameManager.getInstance().GetSceneHandler();
			// topCanvasTrans is refreshed from the scene handler on every screen load.
			topCanvasTrans = currentView.SceneHandler.topCanvas.transform;
			currentView.ViewData = viewdata;
			if (callback != null)
				callback(currentView);
		}));
	}

	/// <summary>
	/// Yields until Resources.LoadAsync finishes, then hands over the asset cast to GameObject,
	/// which is null when the loaded asset is not one.
	/// </summary>
	private IEnumerator LoadAsyncPrefab(string fullPath, Action<GameObject> callback)
	{
		ResourceRequest request = Resources.LoadAsync(fullPath);
		yield return request;
		callback(request.asset as GameObject);
	}

	private GameObject LoadSubScreenPrefab(string fullPath, int index, Hashtable viewData,bool canDisbleParent)
	{
		// Any open sub-screen turns the left button into Back; it returns to Home when the last
		// sub-screen is removed.
		if (topPanel != null)
		{
			topPanel.SetImage(ButtonSide.Left,TopBarImages.Back);
        }
        GameObject _obj;
		if (_subScreenViewStack.Count > 0)
		{
            if (canDisbleParent)
			{
                _obj = _subScreenViewStack.Peek(); //To disable last loaded view
			    
				if(_obj.activeSelf)
				{
                    _obj.SetActive(false);
				}
			}
		}
        // currentView is notified before the new object exists.
        currentView.OnAddSubView();

        GameObject obj = GameObject.Instantiate(Resources.Load(fullPath)) as GameObject;
        obj.transform.SetParent(currentView.transform, false);
        // The new child is already counted, so index 1 places it last and drawn on top. With 5
        // children after parenting, index 2 gives sibling index 3.
        obj.transform.SetSiblingIndex(currentView.transform.childCount - index);
		_subScreenViewStack.Push(obj);
		return obj;
	}

    public void GoToPreviousScreen()
    {
        // Back does nothing while CardsBattle's tutorial reports ShowTutorialPackBattle and its
        // first tab is inactive, or when no sub-screen is open.
        if (_subScreenViewStack == null)
        {
        }
        else if(CardsBattle.instance!=null && CardsBattle.instance.tutorial.ShowTutorialPackBattle() && !CardsBattle.instance.tabs[0].activeInHierarchy)
        {

        }
        else
        {
            if (_subScreenViewStack.Count == 0)
            {
            }
            else
            {
                GameObject _currentScreenObj = _subScreenViewStack.Peek();

                // A null or destroyed top entry is not popped; instead PackwarsViewController, if
                // present, is asked to CreateAlertForQuitFromLeft.
                if(_currentScreenObj == null)
                {
                    if(PackwarsViewController.instance != null)
                    {
                        PackwarsViewController.instance.CreateAlertForQuitFromLeft();
                    }
                  
                }
                else
                {
					_subScreenViewStack.Pop();

					// Whatever the closing view returns from OnViewDidUnload is passed on to the
					// view below it.
					BaseView _destroyedScreenBaseView = _currentScreenObj.GetComponent<BaseView>();
					Hashtable dataTable = null;
					if(_destroyedScreenBaseView!=null)
						dataTable = _destroyedScreenBaseView.OnViewDidUnload();

					GameObject.Destroy(_currentScreenObj);
					if (_subScreenViewStack.Count != 0)
					{
                        GameObject prevScreenObj = _subScreenViewStack.Peek();
						// The view below is reactivated and reloaded only if it had been hidden; a
						// view left active, because canDisbleParent was false, gets no
						// OnViewDidReload.
						if(!prevScreenObj.activeSelf)
						{
							prevScreenObj.SetActive(true);
							_destroyedScreenBaseView = prevScreenObj.GetComponent<BaseView>();
							if(_destroyedScreenBaseView!=null)
								_destroyedScreenBaseView.OnViewDidReload(dataTable);
						}
					}
					else
					{
                        // With the stack now empty, the back button reverts to Home and the screen
                        // view is told its last sub-view is gone.
                        if (currentView != null)
                        {
                            if (topPanel != null)
                            {
                                topPanel.SetImage(ButtonSide.Left, TopBarImages.Home);
                            }
                            currentView.OnRemoveLastSubView();
                        }
                    }
                }
            }
        }
        
    }

	/// <summary>
	/// Destroys every sub-screen without the unload and reload callbacks, then gives data to
	/// currentView's OnDismissedSubviews before calling OnRemoveLastSubView.
	/// </summary>
	public void DismissAllSubviews(object data = null)
	{
		GameObject _currentScreenObj = null; 

        while (_subScreenViewStack.Count > 0)
        {
            _currentScreenObj = _subScreenViewStack.Peek();
            _subScreenViewStack.Pop();
            GameObject.Destroy(_currentScreenObj);
            
        }

        if (currentView != null)
		{
			if(topPanel != null)
			{
				topPanel.SetImage(ButtonSide.Left, TopBarImages.Home);
			}
			currentView.OnDismissedSubviews(data);
			currentView.OnRemoveLastSubView();
		}
	}

    /// <summary>
    /// Only forgets the records; the sub-screen objects and the current view are not destroyed
    /// here.
    /// </summary>
    public void LogoutViews()
    {
		_screenViewStack.Clear();
		_subScreenViewStack.Clear();
	}

	/// <summary>
	/// Home and Album clear the title, the other listed screens show their localized text in upper
	/// case, and any other id leaves the title as it was.
	/// </summary>
	void SetTitle(ScreenId viewID)
	{
		switch (viewID)
		{
			case ScreenId.Home:
				if (topPanel != null && topPanel.titleText != null)
				{
					topPanel.titleText.text = string.Empty;
                }
				break;

			case ScreenId.Album:
				if (topPanel != null && topPanel.titleText != null)
				{
					topPanel.titleText.text = string.Empty;
                }
				break;

			case ScreenId.Inventory:
				if (topPanel != null && topPanel.titleText != null)
				{
					topPanel.titleText.text = LocalizationManager.Instance.GetText("Inventory").ToUpper();
                }
				break;

			case ScreenId.Trade:
				if (topPanel != null && topPanel.titleText != null)
				{
					topPanel.titleText.text = LocalizationManager.Instance.GetText("TradeCentre").ToUpper();
                }
				break;

			case ScreenId.Packwars:
				if (topPanel != null && topPanel.titleText != null)
				{
					topPanel.titleText.text = LocalizationManager.Instance.GetText("Packwars").ToUpper();
                }
				break;

			case ScreenId.Profile:
				if (topPanel != null && topPanel.titleText != null)
				{
					topPanel.titleText.text = LocalizationManager.Instance.GetText("MyStatus").ToUpper();
                }
				break;

			case ScreenId.Inbox:
				if (topPanel != null && topPanel.titleText != null)
				{
					topPanel.titleText.text = LocalizationManager.Instance.GetText("AlertsandNews").ToUpper();
                }
				break;

			case ScreenId.Social:
				if (topPanel != null && topPanel.titleText != null)
				{
					topPanel.titleText.text = LocalizationManager.Instance.GetText("Social").ToUpper();
                }
				break;

			case ScreenId.Settings:
				if (topPanel != null && topPanel.titleText != null)
				{
					topPanel.titleText.text = LocalizationManager.Instance.GetText("Settings").ToUpper();
                }
				break;
		}
	}

	/// <summary>
	/// Plays the transition sound on every call but creates the transition prefab only once, under
	/// the current view's top canvas, and links it back to this controller.
	/// </summary>
	void LoadTransitionAnimation()
	{
		GameManager.getInstance().soundManager.PlaySound(ESoundEffect.screen_Transition);
        if (transitionAnimation == null)
		{
			GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/Loading_screen/Blitz_Transition")) as GameObject;
			obj.transform.SetParent(currentView.SceneHandler.topCanvas.transform, false);
			transitionAnimation = obj.GetComponent<TransitionAnimation>();
			transitionAnimation.SetNavigationController(this);

        }
	}
}

/// <summary>
/// Record of a loaded screen: its prefab path, view data and id.
/// </summary>
public class ScreenDetail
{
	public string Path;
	public object Data;
	public ScreenId ScreenId;
}
