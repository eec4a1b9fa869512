/*
 * Loads the scene named in SceneController.Data additively while a transition animation plays,
 * releases activation when the animation loop starts, and ends the animation only once the load
 * has triggered and the controller reports the scene finished.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class LevelLoader : MonoBehaviour
{
	public TransitionAnimation blitzAnimator;
	public Canvas canvas;

	private AsyncOperation m_ptrAsyncOperation;
	private SceneController.SceneData sceneData;
	private GameManager gameManager;

	bool isTriggered = false;
	bool isNextSceneLoaded = false;

	void Awake ()
	{
		gameManager = GameManager.getInstance ();
		if (gameManager != null) {
			// Subscribed in Awake, before Start begins loading, so the finish notification cannot
			// arrive unheard; OnSceneLoaded unsubscribes it after the first call.
			gameManager.sceneController.OnSceneLoadingFinished += OnSceneLoaded;
		}
	}

	void Start ()
	{
		m_ptrAsyncOperation = null;

		if (gameManager != null) {
			sceneData = gameManager.sceneController.Data;
		}

		blitzAnimator.OnTransitionLoopStarted += OnTransitionLoopStarted;
		blitzAnimator.OnTransitionCompleted += OnTransitionCompleted;

		if (this != null) {
			StartCoroutine ("LoadAsync");
		}
	}

	IEnumerator LoadAsync ()
	{
		yield return null;
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
		m_ptrAsyncOperation = SceneManager.LoadSceneAsync ((int)sceneData.sceneId, LoadSceneMode.Additive);
		// With activation held, Unity stops progress at 0.9 and isDone stays false, so the loop
		// normally exits through the 0.9 check below.
		m_ptrAsyncOperation.allowSceneActivation = false;

		while (!m_ptrAsyncOperation.isDone && !isTriggered) {
			if (m_ptrAsyncOperation.progress >= 0.90f && !isTriggered) {
				isTriggered = true;
			}
			yield return null;
		}
		if (!isTriggered) {
			isTriggered = true;
			OnAsyncSceneLoaded ();
		}
	}

	void OnAsyncSceneLoaded ()
	{
		// Both flags are required, so whichever of the load trigger or the finish notification
		// comes second is the one that ends the transition.
		if (isTriggered && isNextSceneLoaded) {
			blitzAnimator.TriggerEnd ();
		}
	}

	void OnSceneLoaded (SceneType sceneType)
	{
		isNextSceneLoaded = true;
		gameManager.sceneController.OnSceneLoadingFinished -= OnSceneLoaded;
		OnAsyncSceneLoaded ();
	}

	void OnTransitionLoopStarted ()
	{
		blitzAnimator.OnTransitionLoopStarted -= OnTransitionLoopStarted;
		m_ptrAsyncOperation.allowSceneActivation = true;
		OnAsyncSceneLoaded ();
	}

	void OnTransitionCompleted ()
	{
		blitzAnimator.OnTransitionCompleted -= OnTransitionCompleted;
		// Build index 2 is the scene SceneController.SwitchScene loads at the start of every
		// switch.
		SceneManager.UnloadSceneAsync (2);
		GameManager.getInstance ().sceneController.Data = null;
		GameManager.getInstance ().sceneController.SceneTransitionFinished ();
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	}
}
