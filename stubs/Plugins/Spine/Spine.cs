// Stand-in for the Spine runtime (Spine and Spine.Unity): a SkeletonAnimation component with its AnimationState.
// Nothing is drawn: SetAnimation raises Start at once, then Complete and End on the next frame.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class EventData
    {
        public string Name { get; }
    }

    /// <summary>A keyed event of an animation. The stand-in plays no animation data, so none is raised.</summary>
    public class Event
    {
        public EventData Data { get; }
    }

    public class TrackEntry
    {
        internal bool loop;
        internal int startFrame;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Spine.Event e);

        public event TrackEntryDelegate Start, End, Complete;
        public event TrackEntryEventDelegate Event;

        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (tracks.TryGetValue(trackIndex, out var previous))
            {
                tracks.Remove(trackIndex);
                End?.Invoke(previous);
            }
            var entry = new TrackEntry { loop = loop, startFrame = Time.frameCount };
            tracks[trackIndex] = entry;
            Start?.Invoke(entry);
            return entry;
        }

        /// <summary>Run by the skeleton each frame: an animation set on an earlier frame completes; one that does
        /// not loop then ends and leaves its track.</summary>
        internal void Update()
        {
            foreach (var pair in new List<KeyValuePair<int, TrackEntry>>(tracks))
            {
                TrackEntry entry = pair.Value;
                if (entry.startFrame >= Time.frameCount || entry.startFrame < 0) continue;
                if (entry.loop)
                {
                    entry.startFrame = -1; // a looping animation completes once here and plays on
                    Complete?.Invoke(entry);
                    continue;
                }
                tracks.Remove(pair.Key);
                Complete?.Invoke(entry);
                End?.Invoke(entry);
            }
        }
    }
}

namespace Spine.Unity
{
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonAnimation : MonoBehaviour
    {
        readonly Spine.AnimationState animationState = new Spine.AnimationState();

        public Spine.AnimationState state => animationState;

        void Update() => animationState.Update();
    }
}
