/*
 * A Timeline track of TimelineUpdate clips, bound to a PlayableDirector, which it gives to each
 * clip's TimelineBehaviour as that clip's playable is built.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(r: 0.855f, g: 0.903f, b: 0.87f)]
[TrackClipType(typeof(TimelineUpdate))]
[TrackBindingType(typeof(PlayableDirector))]
public class TimelineTrackAsset : TrackAsset
{
    protected override Playable CreatePlayable(PlayableGraph graph, GameObject gameObject, TimelineClip clip)
    {
        // The binding is looked up on the director that plays this timeline; the "as" cast below
        // leaves null when nothing is bound.
        var directorRef = gameObject.GetComponent<PlayableDirector>().GetGenericBinding(this);
        var playable = base.CreatePlayable(graph, gameObject, clip);
        ((ScriptPlayable<TimelineBehaviour>)playable).GetBehaviour().director = directorRef as PlayableDirector;
        return playable;
    }
}
