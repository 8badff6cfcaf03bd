/*
 * Timeline track that accepts TimelineEventEmiter clips. After the base class builds each clip's
 * playable, it links the clip back into its asset and stores the clip length in the behaviour.
 */
namespace UAnimation.Timeline {
    using UnityEngine;
    using UnityEngine.Timeline;
    using Playables = UnityEngine.Playables;

    [TrackColor(0.855f, 0.903f, 0.870f)]
    [TrackClipType(typeof(TimelineEventEmiter))]
    public class TimelineEventEmiterTrack : UnityEngine.Timeline.TrackAsset {
        protected override void OnCreateClip(TimelineClip clip) {
            base.OnCreateClip(clip);
        }

        protected override Playables.Playable CreatePlayable(Playables.PlayableGraph graph, GameObject gameObject, TimelineClip clip) {
            var playable = (Playables.ScriptPlayable<TimelineEventBehaviour>)base.CreatePlayable(graph, gameObject, clip);
            var emiter = clip.asset as TimelineEventEmiter;
            // Gives the asset its clip, so OnValidate can copy the event name into the clip's
            // display name.
            emiter.clip = clip;
            var behav = playable.GetBehaviour();
            // Clip duration in seconds, narrowed from double; the behaviour compares playable time
            // against it to decide when to call FireDeactive.
            behav.clipDuration = (float)clip.duration;
            return playable;
        }
    }
}
