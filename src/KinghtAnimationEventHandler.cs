/*
 * Loops a Spine skeleton through its idle animations. Each time an animation completes, it waits
 * three seconds and then plays "01_ANIM" or "03_ANIM", switching between the two through flag. It
 * logs the name of every Spine event.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class KinghtAnimationEventHandler : MonoBehaviour
{

    public SkeletonAnimation spine_Kinght;

    /// <summary>
    /// Starts false, so the first idle animation played is "01_ANIM".
    /// </summary>
    private bool flag;

    void Awake()
    {
        spine_Kinght.state.Event += HandleEvent;
        spine_Kinght.state.Start += delegate { return; };

        spine_Kinght.state.End += delegate { return; };

        spine_Kinght.state.Complete += delegate
        {
            Invoke("PlayIdleAnimation", 3f);
        };
    }

    private void PlayIdleAnimation()
    {
        if (flag)
        {
            spine_Kinght.state.SetAnimation(0, "03_ANIM", false);
            flag = false;
        }
        else
        {
            spine_Kinght.state.SetAnimation(0, "01_ANIM", false);
            flag = true;
        }
    }

    void HandleEvent(TrackEntry entry, Spine.Event e)
    {
        Debug.Log("Spine event: " + e.Data.Name);
    }

}
