/*
 * Timeline track of TweenUpdate clips bound to a TweenPlayer; each clip's behaviour receives that
 * player and the clip length in seconds.
 */
using UnityEngine.Timeline;
using UnityEngine.Playables;
using UnityEngine;

namespace UAnimation.Timeline {
    [TrackColor(0.855f, 0.903f, 0.870f)]
    [TrackClipType(typeof(TweenUpdate))]
    [TrackBindingType(typeof(TweenPlayer))]
    public class TweenTrackAsset : TrackAsset {

        protected override Playable CreatePlayable(PlayableGraph graph, GameObject gameObject, TimelineClip clip) {
            // The binding is read from the PlayableDirector on the owner object; if the bound
            // object is not a TweenPlayer, the as-cast leaves tweenPlayer null.
            var director = gameObject.GetComponent<PlayableDirector>();
            var trackBinding = director.GetGenericBinding(this);

            var playable = base.CreatePlayable(graph, gameObject, clip);
            var behaviour = ((ScriptPlayable<TweenUpdateBehaviour>)playable).GetBehaviour();
            behaviour.tweenPlayer = trackBinding as TweenPlayer;
            behaviour.clipDuration = (float)clip.duration;
            return playable;
        }
    }
}
