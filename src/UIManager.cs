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
		_navigationController.LoadScreen(id,fullPath, viewdata, parent, topPanel, callback);
	}

	/// <summary>
	/// indexFromLast sets draw order; 1 puts the sub-screen last among the current view's children.
	/// By default the parent stays visible.
	/// </summary>
	public GameObject CreateSubScreen(string fullPath, int indexFromLast,Hashtable viewData = null,bool canDisbleParent = false)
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

	public void DismissAllSubviews(object data)
	{
		_navigationController.DismissAllSubviews(data);
	}


}
