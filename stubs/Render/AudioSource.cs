// Stand-in for Unity's UnityEngine.AudioSource (headless, silent; see README).
namespace UnityEngine
{
    /// <summary>
    /// Plays silently: a clip plays for one frame unless it loops, until Stop.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool loop;
        public float volume = 1f;

        bool _playing;
        float _end;

        public bool isPlaying => _playing && (loop || Time.time < _end);

        public void Play()
        {
            _playing = true;
            _end = Time.time + Time.deltaTime;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            _playing = true;
            _end = Time.time + Time.deltaTime;
        }

        public void Stop() => _playing = false;
    }
}
