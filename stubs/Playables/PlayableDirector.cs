// Stand-in for Unity's UnityEngine.Playables.PlayableDirector (headless; see README).
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1,
    }

    /// <summary>
    /// What the director does at the end of its timeline.
    /// </summary>
    public enum DirectorWrapMode
    {
        Hold = 0,
        Loop = 1,
        None = 2,
    }

    /// <summary>
    /// Plays a timeline asset on its GameObject: builds the graph (each track's clips), advances
    /// `time` by Time.deltaTime each frame while playing and evaluates the graph.
    /// Views set: playableAsset ("Assets/....playable"), playOnAwake, extrapolationMode (Hold, Loop, None),
    /// bindings (the tracks' bound objects, in track order, e.g. "Cube:TweenPlayer"),
    /// exposedReferences ([{"name":..., "value":"Path:Type"}]).
    /// </summary>
    public class PlayableDirector : MonoBehaviour, IExposedPropertyTable
    {
        /// <summary>
        /// One named object for exposed references.
        /// </summary>
        [Serializable]
        public class ExposedValue
        {
            public string name;
            public Object value;
        }

        public PlayableAsset playableAsset;
        public bool playOnAwake = true;
        public DirectorWrapMode extrapolationMode = DirectorWrapMode.Hold;
        public List<Object> bindings = new List<Object>();
        public List<ExposedValue> exposedReferences = new List<ExposedValue>();

        Graph _graph;
        double _time;
        bool _advance;

        public double time
        {
            get { return _time; }
            set { _time = value; }
        }

        public double duration
        {
            get { return playableAsset != null ? playableAsset.duration : 0; }
        }

        public PlayState state { get; private set; }

        public PlayableGraph playableGraph
        {
            get { return new PlayableGraph { _graph = _graph }; }
        }

        void Awake()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        /// <summary>
        /// Starts playing from the current time (the graph is built if there is none); the first
        /// evaluation is in the next Update.
        /// </summary>
        public void Play()
        {
            if (_graph == null)
            {
                RebuildGraph();
            }
            state = PlayState.Playing;
            _advance = false;
        }

        /// <summary>
        /// Stops: playing clips pause, OnGraphStop, the graph is dropped and time goes back to 0.
        /// </summary>
        public void Stop()
        {
            _graph?.Stop();
            _graph = null;
            state = PlayState.Paused;
            _time = 0;
        }

        /// <summary>
        /// Builds the graph anew from the asset (the old one stops).
        /// </summary>
        public void RebuildGraph()
        {
            _graph?.Stop();
            _graph = new Graph { director = this };
            if (playableAsset != null)
            {
                playableAsset.CreatePlayable(playableGraph, gameObject);
            }
        }

        void Update()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            if (_advance)
            {
                _time += Time.deltaTime;
            }
            _advance = true;
            double end = duration;
            if (_time >= end && extrapolationMode == DirectorWrapMode.Loop && end > 0)
            {
                _time %= end;
            }
            else if (_time >= end)
            {
                _time = end;
            }
            _graph.Evaluate(_time, Time.deltaTime);
            if (_time >= end && extrapolationMode == DirectorWrapMode.None)
            {
                Stop();
            }
        }

        /// <summary>
        /// The object bound to a track (bindings, by the track's index in the timeline).
        /// </summary>
        public Object GetGenericBinding(Object key)
        {
            int i = playableAsset is TimelineAsset timeline ? timeline.tracks.IndexOf(key as TrackAsset) : -1;
            return i >= 0 && i < bindings.Count ? bindings[i] : null;
        }

        public Object GetReferenceValue(string id, out bool idValid)
        {
            var found = exposedReferences.Find(e => e.name == id);
            idValid = found != null;
            return found?.value;
        }
    }
}
