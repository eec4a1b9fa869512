// The game's screen base: what NavigationController and UIManager drive for every screen view.
using System.Collections;
using UnityEngine;

/// <summary>
/// A screen view. NavigationController hands it the controller, the scene's handler and the data
/// it was opened with right after instantiating its prefab, so they are set by the view's Start
/// but not yet in Awake. The sub-screen callbacks do nothing unless a view overrides them.
/// </summary>
public class BaseView : MonoBehaviour
{
	// Set by the navigation controller at run time, never by the prefab.
	[System.NonSerialized]
	public NavigationController UINavigationController;
	[System.NonSerialized]
	public SceneHandler SceneHandler;
	[System.NonSerialized]
	public Hashtable ViewData;

	/// <summary>
	/// The view's content container, set in the prefab. Lists slide it when their tabs change.
	/// </summary>
	public GameObject parentObject;

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	/// <summary>
	/// Called when the screen transition that brought this view in has finished.
	/// </summary>
	public virtual void LoadingAnimationCompleted()
	{
	}

	/// <summary>
	/// Called before a sub-screen is added under this view.
	/// </summary>
	public virtual void OnAddSubView()
	{
	}

	/// <summary>
	/// Called when the last sub-screen has gone and this view is shown on its own again.
	/// </summary>
	public virtual void OnRemoveLastSubView()
	{
	}

	/// <summary>
	/// Called after all sub-screens were dismissed at once, with the data the dismisser passed.
	/// </summary>
	public virtual void OnDismissedSubviews(object data)
	{
	}

	/// <summary>
	/// Called on a sub-screen as it is popped. What it returns is handed to the sub-screen below
	/// it through OnViewDidReload.
	/// </summary>
	public virtual Hashtable OnViewDidUnload()
	{
		return null;
	}

	/// <summary>
	/// Called on a hidden sub-screen that is shown again after the one above it was popped.
	/// </summary>
	public virtual void OnViewDidReload(Hashtable data)
	{
	}

	/// <summary>
	/// A modal view, placed above the screen by whoever instantiated it, shows as it is; there is
	/// no presentation to run beyond that.
	/// </summary>
	protected void PresentModelViewController()
	{
	}

	/// <summary>
	/// Closes a modal view: it is removed at the end of the frame.
	/// </summary>
	protected void DismissModelViewController()
	{
		Destroy(gameObject);
	}
}
