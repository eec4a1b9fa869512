using System.Collections;
using UnityEngine;

/// <summary>
/// Scene-persistent entry point for navigation. Init must run before every member except
/// CurrentView, which checks for a missing controller.
/// </summary>
public class UIManager : MonoBehaviour
{
	NavigationController _navigationController;
	public AlertViewController alertViewController;

	#region Singleton
	static UIManager _instance = null;
	public static UIManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = (UIManager)FindObjectOfType(typeof(UIManager));

			return _instance;
		}
	}
	#endregion

	public BaseView CurrentView
	{
		get
		{
			if (_navigationController != null)
			{
				return _navigationController.CurrentView;
			}
			return null;
		}
	}

	public NavigationController UINatigationController
	{
		get
		{
			return _navigationController;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Calling Init again replaces the controller and drops both navigation stacks.
	/// </summary>
	public void Init()
	{
		_navigationController = new NavigationController();
		alertViewController = new AlertViewController();
	}

	public void SetNavigationalTopPanel(TopPanel _topPanel)
	{
		_navigationController.topPanel = _topPanel;
	}

	public void SetNavigationalTopCanvas(Transform _topCanvasTrans)
	{
		_navigationController.topCanvasTrans = _topCanvasTrans;
	}

	void OnDestroy()
	{
	}
	/// <summary>
	/// Creates the screen based on viewid.
	/// </summary>
	/// <param name="fullPath">Full path of view prefab in "Prefabs/"</param>
	/// <param name="id">View Id, enum is declared in ScreenId</param>
	/// <param name="viewdata">Any additional data that is to be passed, can be null</param>
	/// <param name="parent">Parent Transform</param>
	public void CreateScreen(string fullPath, ScreenId id, Hashtable viewdata,  Transform parent, TopPanel topPanel,System.Action<BaseView> callback)
	{
		if (id != GetCurrentScreenID())
			previousScreenId = GetCurrentScreenID();
		_navigationController.LoadScreen(id,fullPath, viewdata, parent, topPanel, callback);
	}

	/// <summary>
	/// indexFromLast sets draw order; 1 puts the sub-screen last among the current view's children.
	/// By default the parent stays visible.
	/// </summary>
	public GameObject CreateSubScreen(string fullPath, int indexFromLast = 1,Hashtable viewData = null,bool canDisbleParent = false)
	{
        return _navigationController.LoadSubScreen(fullPath, indexFromLast,viewData,canDisbleParent);
	}

	public void LogoutAction()
	{
		_navigationController.LogoutViews();
	}
	
	public void BackToPreviousScreen()
	{
		_navigationController.GoToPreviousScreen();
	}

	public ScreenId GetCurrentScreenID()
	{
		return _navigationController.GetCurrentScreenID();
	}

	public int GetSubViewCount()
	{
		return _navigationController.GetSubviewCount();
	}

	public void DismissAllSubviews(object data = null)
	{
		_navigationController.DismissAllSubviews(data);
	}

	/// <summary>
	/// Draw-order values for CreateSubScreen's indexFromLast.
	/// </summary>
	public static class ScreenType
	{
		public const int HomeMenu = 1;
	}

	/// <summary>
	/// The screen shown before the current one (None until a second screen is created).
	/// </summary>
	public ScreenId previousScreenId = ScreenId.None;

	public string currentScreenId
	{
		get { return GetCurrentScreenID().ToString(); }
	}

	/// <summary>
	/// Only the current screen's view exists: the navigation keeps a single screen record.
	/// </summary>
	public bool IsScreenCreated(ScreenId id)
	{
		return id != ScreenId.None && id == GetCurrentScreenID() && CurrentView != null;
	}

	/// <summary>
	/// Loads the named screen (a ScreenId name) afresh. Each screen's view is made by its scene, so
	/// the records are cleared and the current scene is reloaded through the transition, as a deep
	/// link to the current scene does. A name that is not the current screen does nothing, so
	/// repeated calls reload once. The transition plays whatever animated asks.
	/// </summary>
	public void LoadScreen(string screenName, bool animated)
	{
		ScreenId id;
		if (System.Enum.TryParse(screenName, out id) && IsScreenCreated(id))
		{
			_navigationController.LogoutViews();
			GameManager.getInstance().sceneController.ReloadScene(new Hashtable());
		}
	}


}
