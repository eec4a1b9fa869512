/*
 * Plays the transition sound when the object is created. Later, OnStartLoopAnimation and
 * OnAnimationCompletion fire the optional callbacks. Completion also notifies the navigation
 * controller, if one was set beforehand, and then destroys the object.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class TransitionAnimation : MonoBehaviour
{
    public bool IsTransisionComplete = false;
    private bool isLoopAnimationStarted = false;
    public Animator transitionAnimator;
    public AudioSource audioSource;
    private NavigationController _controller;
    public Action OnTransitionCompleted;
	public Action OnTransitionLoopStarted;
    
    private void Awake()
    {
        IsTransisionComplete = true;
        GameManager.getInstance().soundManager.PlaySound(audioSource,ESoundEffect.screen_Transition);
    }
    public void SetNavigationController(NavigationController controller)
    {
        _controller = controller;
    }

    public void TriggerEnd()
    {
        if (transitionAnimator != null)
        {
            transitionAnimator.SetTrigger("End");
        }
    }

	public void OnStartLoopAnimation(){

		// The flag lets the loop callback fire once per instance, even if this method is called
		// again.
		if (!isLoopAnimationStarted) {
			isLoopAnimationStarted = true ;
			if (OnTransitionLoopStarted != null && this != null) {
				OnTransitionLoopStarted ();	
			}
		}
	}
    
    public void OnAnimationCompletion()
    {
        IsTransisionComplete = false;
        if (_controller != null)
        {
            _controller.TransitionCompleted();
        }

        if (OnTransitionCompleted != null)
        {
            OnTransitionCompleted();
        }
        // Destroy runs after both notifications, so handlers still reach this object for the rest
        // of the frame.
        Destroy(gameObject);
    }
}
