/*
 * Timeline clip asset that, each time the graph is built, creates a script playable and copies its
 * two flags into the new TweenUpdateBehaviour, which then drives the tween during playback.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace UAnimation.Timeline
{
    [System.Serializable]
    public class TweenUpdate : PlayableAsset , ITimelineClipAsset
    {
        public bool revertToInitStatusWhenStop;
        public bool deactivePreBehaviour = true;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<TweenUpdateBehaviour>.Create(graph, 0);
            var behaviour = playable.GetBehaviour();
            behaviour.revertToInitStatusWhenStop = revertToInitStatusWhenStop;
            behaviour.deactivePreBehaviour = deactivePreBehaviour;

            return playable;
        }

        public ClipCaps clipCaps
        {
            // Lets Timeline loop the clip and extrapolate it past its start and end.
            get { return ClipCaps.Looping | ClipCaps.Extrapolation; }
        }
    }
}
