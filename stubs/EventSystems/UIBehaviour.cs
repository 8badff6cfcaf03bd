// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (headless; see README).
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Base of the UI components. The life cycle calls these by name, so overrides run.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }

        protected virtual void OnEnable() { }

        protected virtual void Start() { }

        protected virtual void OnRectTransformDimensionsChange() { }

        protected virtual void OnValidate() { }

        /// <summary>
        /// True while enabled and active in the hierarchy.
        /// </summary>
        public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
    }
}
