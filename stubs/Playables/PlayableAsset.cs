// Stand-in for Unity's UnityEngine.Playables.PlayableAsset and PlayableBehaviour (headless; see README).

namespace UnityEngine.Playables
{
    /// <summary>
    /// An asset that builds playables into a graph (a timeline, a track, a clip's asset).
    /// </summary>
    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        /// <summary>
        /// How long it plays, in seconds.
        /// </summary>
        public virtual double duration
        {
            get { return 0; }
        }
    }

    /// <summary>
    /// The script of a playable; the graph calls these as its clip is played.
    /// </summary>
    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void OnGraphStop(Playable playable)
        {
        }

        public virtual void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }

        public virtual void OnBehaviourPause(Playable playable, FrameData info)
        {
        }

        public virtual void OnBehaviourDelay(Playable playable, FrameData info)
        {
        }

        public virtual void PrepareData(Playable playable, FrameData info)
        {
        }

        public virtual void PrepareFrame(Playable playable, FrameData info)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }
}
