/*
 * Drives a TweenPlayer from Timeline: the target can be hidden when the graph starts, is shown and
 * prepared when the clip begins playing, follows clip time each frame as a fraction of the clip's
 * length, and can be reset to zero when the graph stops.
 */
using MS.ULog;
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace UAnimation.Timeline
{
    public class TweenUpdateBehaviour : PlayableBehaviour
    {
        public bool revertToInitStatusWhenStop;
        public bool deactivePreBehaviour;
        public TweenPlayer tweenPlayer { get; set; }
        public float clipDuration { get; set; }
        public override void OnGraphStart(Playable playable)
        {
            base.OnGraphStart(playable);

            if(deactivePreBehaviour)
            {
                tweenPlayer.target.SetActive(false);
            }
        }

        public override void OnGraphStop(Playable playable)
        {
            base.OnGraphStop(playable);

            if(revertToInitStatusWhenStop)
            {
                tweenPlayer.normalizedTime = 0;
            }
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            base.OnBehaviourPlay(playable, info);

            // Reactivates a target that OnGraphStart may have hidden, before preparing the tween.
            tweenPlayer.target.SetActive(true);

            tweenPlayer.Prepare(false);
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            base.OnBehaviourPause(playable, info);
        }

        public override void OnBehaviourDelay(Playable playable, FrameData info)
        {
            base.OnBehaviourDelay(playable, info);
        }

        public override void PrepareData(Playable playable, FrameData info)
        {
            base.PrepareData(playable, info);
        }

        public override void PrepareFrame(Playable playable, FrameData info)
        {
            base.PrepareFrame(playable, info);
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            base.ProcessFrame(playable, info, playerData);

            // Clip-local time divided by the clip duration gives the fraction; for example, 0.5 s
            // into a 2 s clip gives 0.25.
            var t = (float)(playable.GetTime() / clipDuration);
            var t0 = tweenPlayer.normalizedTime;

            // When the fraction moved by less than 0.0001, the player is not written to on that
            // frame.
            if (Math.Abs(t - t0) < 0.0001f)
                return;
            tweenPlayer.normalizedTime = t;
        }
    }
}
