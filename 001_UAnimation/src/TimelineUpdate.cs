/*
 * Drives a nested PlayableDirector from a clip on a parent Timeline. The asset creates one
 * behaviour per clip and copies its deactivePreBehaviour flag into it. Once its director is set,
 * the behaviour hides the director's object when the graph starts. It shows the object and
 * rebuilds its graph when the clip begins, and on each frame moves it to the clip's time and
 * evaluates it by hand. Nothing here sets director, and while it is null every hook skips its
 * work.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class TimelineUpdate : PlayableAsset, ITimelineClipAsset
{
    public bool deactivePreBehaviour = true;

    public ClipCaps clipCaps
    {
        get { return ClipCaps.Looping | ClipCaps.Extrapolation; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var template = ScriptPlayable<TimelineBehaviour>.Create(graph, 0);
        // The flag is copied by value into the new behaviour, because the behaviour reads its own
        // field and never reads the asset.
        template.GetBehaviour().deactivePreBehaviour = deactivePreBehaviour;
        return template;
    }
}

public class TimelineBehaviour : PlayableBehaviour
{
    public bool deactivePreBehaviour = true;
    PlayableDirector _director;
    public PlayableDirector director
    {
        get {
            return _director;
        }
        set
        {
            _director = value;
        }
    }

    public override void OnGraphStart(Playable playable)
    {
        base.OnGraphStart(playable);

        // Hides the nested object until its clip is reached, and only when the flag is on.
        if (deactivePreBehaviour && director)
        {
            director.gameObject.SetActive(false);
        }
    }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        base.OnBehaviourPlay(playable, info);

        if (director)
        {
            director.gameObject.SetActive(true);
            // The graph is rebuilt after reactivation so that the Evaluate calls in ProcessFrame
            // work on a graph that matches the reactivated object.
            director.RebuildGraph();
        }
    }
    public override void OnGraphStop(Playable playable)
    {
        base.OnGraphStop(playable);
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        base.ProcessFrame(playable, info, playerData);

        if (director)
        {

            try
            {
                // GetTime gives the clip-local time, so the nested director follows the parent
                // clip instead of its own clock. Exceptions are logged against the director
                // instead of stopping the parent graph.
                director.time = playable.GetTime();
                director.playableGraph.Evaluate();
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex, director);
            }
        }
    }
}
