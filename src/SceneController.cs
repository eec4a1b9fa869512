/*
 * Holds which scene is current and previous plus the data for the next scene, and starts each
 * switch by loading build index 2, announcing start, loading-finished and transition-finished
 * through delegates that other components call or subscribe to.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController
{

	public SceneController ()
	{
		Scene currentScene = SceneManager.GetActiveScene ();
		this.previousScene = SceneType.None;
		sceneData = new SceneData (SceneType.Launch, this.previousScene);
		// Casting the build index treats SceneType values as build indices; LevelLoader uses the
		// same mapping in reverse when it loads sceneId.
		this.currentScene = (SceneType)currentScene.buildIndex;
	}

	private SceneType currentScene;

	public SceneType CurrentScene { get { return this.currentScene; } }

	private SceneType previousScene;

	public SceneType PreviousScene { get { return this.previousScene; } }

	public Action<SceneType> OnSceneLoadingStart;
	public Action<SceneType> OnSceneLoadingFinished;
	public Action OnSceneTransitionFinished;

	~SceneController ()
	{
		OnSceneLoadingStart = null;
		OnSceneLoadingFinished = null;
		OnSceneTransitionFinished = null;
	}

	public void Init ()
	{

	}

	public class SceneData
	{
		public SceneType sceneId;
		public SceneType prevSceneId;
		public Hashtable data;

		public SceneData (SceneType sceneId, SceneType prevSceneId)
		{
			this.sceneId = sceneId;
			this.prevSceneId = prevSceneId;
		}
	}

	private SceneData sceneData;

	public void SwitchScene (SceneType sceneId, Hashtable data = null)
	{
		previousScene = currentScene;
		currentScene = sceneId;
		sceneData = new SceneData (sceneId, previousScene);
		sceneData.data = data;

		if (OnSceneLoadingStart != null) {
			OnSceneLoadingStart (sceneId);
		}

		// LoadSceneAsync without a mode replaces every loaded scene.
		SceneManager.LoadSceneAsync (2);

	}

	public void ReloadScene (Hashtable data = null)
	{
		if (data != null) {
			sceneData = new SceneData (CurrentScene, previousScene);
			sceneData.data = data;
		}

		// Without data the active scene reloads directly and the existing sceneData is kept; with
		// data it goes through build index 2 like a switch.
		if (data == null) {
			SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
		} else {
			SceneManager.LoadSceneAsync (2);
		}
	}

	public void DispatchSceneLoadingFinished (SceneType scn)
	{
		if (OnSceneLoadingFinished != null) {
			OnSceneLoadingFinished (scn);
		}
	}

	public void SceneTransitionFinished ()
	{
		if (OnSceneTransitionFinished != null) {
			OnSceneTransitionFinished ();
		}
	}

	public SceneData Data {
		get {
			return sceneData;
		}
		set {
			// Any assigned value clears the data; the value itself is not stored.
			sceneData = null;
		}
	}
}
