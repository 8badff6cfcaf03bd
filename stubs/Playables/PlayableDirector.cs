// Stand-in for Unity's UnityEngine.Playables.PlayableDirector (headless; see README).
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    /// <summary>
    /// What the director does at the end of its timeline (the views hold it there).
    /// </summary>
    public enum DirectorWrapMode
    {
        Hold = 0,
    }

    /// <summary>
    /// Plays a timeline asset on its GameObject: builds the graph (each track's clips), evaluates it
    /// each frame while playing and advances `time` by Time.deltaTime, holding at the end.
    /// Views set: playableAsset ("Assets/....playable"), playOnAwake, extrapolationMode (Hold),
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
        bool _playing;

        public double time { get; set; }

        public PlayableGraph playableGraph
        {
            get { return new PlayableGraph { _graph = _graph }; }
        }

        /// <summary>
        /// Plays from the start when playOnAwake; the first evaluation is in the next Update.
        /// </summary>
        void Awake()
        {
            if (playOnAwake)
            {
                RebuildGraph();
                _playing = true;
            }
        }

        /// <summary>
        /// Builds the graph anew from the asset (the old one stops).
        /// </summary>
        public void RebuildGraph()
        {
            _graph?.Stop();
            _graph = new Graph { director = this };
            playableAsset.CreatePlayable(playableGraph, gameObject);
        }

        void Update()
        {
            if (_playing)
            {
                time = Math.Min(time, playableAsset.duration);
                _graph.Evaluate(time);
                time += Time.deltaTime;
            }
        }

        /// <summary>
        /// The object bound to a track (bindings, by the track's index in the timeline).
        /// </summary>
        public Object GetGenericBinding(Object key)
        {
            return bindings[((TimelineAsset)playableAsset).tracks.IndexOf((TrackAsset)key)];
        }

        public Object GetReferenceValue(string id)
        {
            return exposedReferences.Find(e => e.name == id)?.value;
        }
    }
}
