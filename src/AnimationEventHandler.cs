// The game's AnimationEventHandler, written from its callers: the holder of the pack-opening animation's Animator.
using UnityEngine;

/// <summary>
/// Sits on the pack animation object of the StorePackAnimSet prefab. StorePackAnimationHandler
/// starts the animation through its animator with a trigger ("Purchase" or another).
/// </summary>
public class AnimationEventHandler : MonoBehaviour
{
    public Animator animatorComponent;
}
