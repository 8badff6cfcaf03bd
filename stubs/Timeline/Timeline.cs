// Stand-in for Unity's Timeline package, UnityEngine.Timeline: TimelineAsset, TrackAsset, TimelineClip and attributes (headless; see README).
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        Looping = 1,
        Extrapolation = 2,
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    /// <summary>
    /// A clip on a track: its asset plays from start for duration seconds.
    /// Views set: start, duration, displayName, asset (an inline {"type":...} PlayableAsset).
    /// </summary>
    [Serializable]
    public class TimelineClip
    {
        public double start;
        public double duration;
        public string displayName;
        public Object asset;

        public double end
        {
            get { return start + duration; }
        }
    }

    /// <summary>
    /// A track of clips; a director binds one object to it (playerData of its clips).
    /// Views set: clips (a list of TimelineClip).
    /// </summary>
    public abstract class TrackAsset : PlayableAsset
    {
        public List<TimelineClip> clips = new List<TimelineClip>();

        protected virtual void OnCreateClip(TimelineClip clip)
        {
        }

        /// <summary>
        /// Creates each clip's playable (CreatePlayable(graph, go, clip)) into the graph with the
        /// track's binding from the director; the track's own playable is not used.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var binding = graph._graph.director.GetGenericBinding(this);
            foreach (var clip in clips)
            {
                graph._graph.Add(CreatePlayable(graph, go, clip), clip.start, clip.duration, binding);
            }
            return default;
        }

        /// <summary>
        /// The clip's playable: its asset's CreatePlayable.
        /// </summary>
        protected virtual Playable CreatePlayable(PlayableGraph graph, GameObject gameObject, TimelineClip clip)
        {
            return ((PlayableAsset)clip.asset).CreatePlayable(graph, gameObject);
        }

        public override double duration
        {
            get
            {
                double end = 0;
                clips.ForEach(c => end = Math.Max(end, c.end));
                return end;
            }
        }
    }

    /// <summary>
    /// A timeline: tracks of clips, as read from a .playable view
    /// ({"type":"TimelineAsset","tracks":[{"type":"TweenTrackAsset","clips":[...]}]}).
    /// </summary>
    public class TimelineAsset : PlayableAsset
    {
        public List<TrackAsset> tracks = new List<TrackAsset>();

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            foreach (var track in tracks)
            {
                track.CreatePlayable(graph, go);
            }
            return default;
        }

        public override double duration
        {
            get
            {
                double end = 0;
                tracks.ForEach(t => end = Math.Max(end, t.duration));
                return end;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public TrackBindingTypeAttribute(Type type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b)
        {
        }
    }
}
