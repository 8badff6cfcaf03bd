// Stand-in for Unity's UnityEngine.AudioSource (headless, silent; see README).
namespace UnityEngine
{
    /// <summary>
    /// Plays nothing.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void Stop()
        {
        }
    }
}
