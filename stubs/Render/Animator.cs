// Stand-in for Unity's UnityEngine.Animator (headless; see README).
namespace UnityEngine
{
    /// <summary>
    /// Plays nothing; keeps the controller and the last state asked for.
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        /// <summary>
        /// The state last played (shown by the screen listing).
        /// </summary>
        internal string state;

        public void Play(string stateName) => state = stateName;
    }
}
