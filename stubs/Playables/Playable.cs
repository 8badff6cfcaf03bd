// Stand-in for Unity's UnityEngine.Playables graph types: Playable, ScriptPlayable<T>, PlayableGraph, FrameData (headless; see README).
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    /// <summary>
    /// What a playable holds: its behaviour and its local times.
    /// </summary>
    internal sealed class PlayableNode
    {
        public PlayableBehaviour behaviour;
        public double time;
        public double previousTime;
        public bool playing;
    }

    /// <summary>
    /// A node of a graph (a clip's playable, or a track's mixer).
    /// </summary>
    public struct Playable
    {
        internal PlayableNode _node;

        internal Playable(PlayableNode node)
        {
            _node = node;
        }
    }

    /// <summary>
    /// A playable that runs a PlayableBehaviour of type T.
    /// </summary>
    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        internal PlayableNode _node;

        /// <summary>
        /// Creates the playable with a new T.
        /// </summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount)
        {
            return new ScriptPlayable<T> { _node = new PlayableNode { behaviour = new T() } };
        }

        public T GetBehaviour()
        {
            return (T)_node.behaviour;
        }

        public static implicit operator Playable(ScriptPlayable<T> playable)
        {
            return new Playable(playable._node);
        }

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            return new ScriptPlayable<T> { _node = playable._node };
        }
    }

    public static class PlayableExtensions
    {
        /// <summary>
        /// The playable's local time (for a clip: the timeline's time minus the clip's start).
        /// </summary>
        public static double GetTime(this Playable playable)
        {
            return playable._node.time;
        }

        /// <summary>
        /// The local time of the evaluation before the last one.
        /// </summary>
        public static double GetPreviousTime(this Playable playable)
        {
            return playable._node.previousTime;
        }
    }

    /// <summary>
    /// Information about the frame being evaluated (the callers read none).
    /// </summary>
    public struct FrameData
    {
    }

    /// <summary>
    /// The graph a director builds from its timeline: each clip's playable with its clip times and
    /// the track's bound object. Evaluating it at the director's time plays the clips that hold it.
    /// </summary>
    public struct PlayableGraph
    {
        internal Graph _graph;

        /// <summary>
        /// The table exposed references resolve against: the director.
        /// </summary>
        public IExposedPropertyTable GetResolver()
        {
            return _graph.director;
        }

        /// <summary>
        /// Evaluates the clips at the director's current time.
        /// </summary>
        public void Evaluate()
        {
            _graph.Evaluate(_graph.director.time);
        }
    }

    internal sealed class Graph
    {
        internal sealed class Clip
        {
            public PlayableNode node;
            public double start;
            public double duration;
            public Object binding;
        }

        public PlayableDirector director;
        public List<Clip> clips = new List<Clip>();
        public bool started;

        public void Add(Playable playable, double start, double duration, Object binding)
        {
            clips.Add(new Clip { node = playable._node, start = start, duration = duration, binding = binding });
        }

        /// <summary>
        /// OnGraphStart first; then each clip: entering it plays it, inside it a frame is processed at
        /// its local time, leaving it past its end processes a last frame at its end and pauses it.
        /// </summary>
        public void Evaluate(double time)
        {
            var info = new FrameData();
            if (!started)
            {
                started = true;
                foreach (var c in clips)
                {
                    c.node.behaviour.OnGraphStart(new Playable(c.node));
                }
            }
            foreach (var c in clips)
            {
                var p = new Playable(c.node);
                var b = c.node.behaviour;
                if (time >= c.start && time < c.start + c.duration)
                {
                    if (!c.node.playing)
                    {
                        c.node.playing = true;
                        c.node.time = time - c.start;
                        b.OnBehaviourPlay(p, info);
                    }
                    Process(c, time - c.start, info);
                }
                else if (c.node.playing)
                {
                    if (time >= c.start + c.duration)
                    {
                        Process(c, c.duration, info);
                    }
                    c.node.playing = false;
                    b.OnBehaviourPause(p, info);
                }
            }
        }

        static void Process(Clip c, double localTime, FrameData info)
        {
            c.node.previousTime = c.node.time;
            c.node.time = localTime;
            c.node.behaviour.PrepareFrame(new Playable(c.node), info);
            c.node.behaviour.ProcessFrame(new Playable(c.node), info, c.binding);
        }

        /// <summary>
        /// Pauses the clips still playing, then OnGraphStop.
        /// </summary>
        public void Stop()
        {
            if (!started)
            {
                return;
            }
            started = false;
            foreach (var c in clips)
            {
                if (c.node.playing)
                {
                    c.node.playing = false;
                    c.node.behaviour.OnBehaviourPause(new Playable(c.node), new FrameData());
                }
            }
            foreach (var c in clips)
            {
                c.node.behaviour.OnGraphStop(new Playable(c.node));
            }
        }
    }
}
