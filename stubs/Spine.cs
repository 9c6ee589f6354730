// Stand-in for the Spine runtime (Spine.Unity.SkeletonAnimation, a third-party skeletal animation player): keeps the animation set on each track; nothing is drawn.
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        public int TrackIndex;
        public string Animation;
        public bool Loop;
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        /// <summary>Replaces what plays on the track; it plays on (once or looping) until set again.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, Animation = animationName, Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : UnityEngine.MonoBehaviour
    {
        AnimationState animationState;
        SkeletonAnimation owner;

        public AnimationState state
        {
            get
            {
                // A copy made by Instantiate gets its own state rather than sharing the original's.
                if (animationState == null || !ReferenceEquals(owner, this))
                {
                    animationState = new AnimationState();
                    owner = this;
                }
                return animationState;
            }
        }
    }
}
