/*
 * A Timeline clip asset and its behaviour that raise named events on a receiver. CreatePlayable
 * resolves the exposed receiver reference through the graph's resolver and copies the event name
 * and receiver into a new TimelineEventBehaviour. The behaviour calls FireActive when the clip
 * starts playing. It calls FireDeactive once forward playback crosses clipDuration, which the
 * track sets after the playable is created.
 */
namespace UAnimation.Timeline {
    using UnityEngine;
    using UnityEngine.Playables;
    using Playables = UnityEngine.Playables;

    [System.Serializable]
    public class TimelineEventEmiter : UnityEngine.Playables.PlayableAsset, UnityEngine.Timeline.ITimelineClipAsset {
        [SerializeField]
        string _eventName;
        [SerializeField]
        ExposedReference<TimelineEventReceiver> _receiver;

        public TimelineEventReceiver receiver { get; set; }

        /// <summary>
        /// Assigned by TimelineEventEmiterTrack when it builds the playable; until then it is null
        /// and OnValidate leaves the display name alone.
        /// </summary>
        public UnityEngine.Timeline.TimelineClip clip { get; set; }

        public override Playables.Playable CreatePlayable(Playables.PlayableGraph graph, GameObject owner) {
            var scriptPlayable = Playables.ScriptPlayable<TimelineEventBehaviour>.Create(graph, 0);
            // The resolved receiver is kept on the asset as well as handed to the behaviour, and
            // it is resolved again on every graph build.
            receiver = _receiver.Resolve(graph.GetResolver());
            var behaviour = scriptPlayable.GetBehaviour();
            behaviour.eventName = _eventName;
            behaviour.receiver = receiver;
            return scriptPlayable;
        }

        public UnityEngine.Timeline.ClipCaps clipCaps {
            get {
                return UnityEngine.Timeline.ClipCaps.Looping | UnityEngine.Timeline.ClipCaps.Extrapolation;
            }
        }

        void OnValidate() {
            if (clip != null) {
                clip.displayName = _eventName;
            }
        }
    }

    public class TimelineEventBehaviour : Playables.PlayableBehaviour {

        public TimelineEventReceiver receiver { get; set; }

        public string eventName { get; set; }

        public float clipDuration { get; set; }

        public override void OnBehaviourPlay(Playables.Playable playable, Playables.FrameData info) {
            receiver.FireActive(eventName);
        }

        public override void OnBehaviourPause(Playables.Playable playable, Playables.FrameData info) {
            base.OnBehaviourPause(playable, info);
        }

        void OnBehaviourStop() {
            receiver.FireDeactive(eventName);
        }

        public override void ProcessFrame(Playables.Playable playable, Playables.FrameData info, object playerData) {
            double playableTime = playable.GetTime();
            double prevTime = playable.GetPreviousTime();
            // Fires only on a forward step that crosses the duration: with clipDuration 2, a step
            // from 1.95 to 2.01 fires, while a step from 2.01 to 2.05 or a backward scrub does
            // not.
            if (playableTime > prevTime && prevTime < clipDuration && playableTime >= clipDuration) {
                OnBehaviourStop();
            }
        }
    }
}
