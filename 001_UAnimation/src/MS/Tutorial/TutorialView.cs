using UnityEngine;
using UnityEngine.Events;

namespace MS.Tutorial
{
    /// <summary>
    /// A tutorial overlay: a full-screen mask with cut-outs that taps pass through inside its pass rects,
    /// objects picked up above the mask, and a topmost layer that sees every tap. Picked objects go back
    /// when the view is hidden.
    /// Views set: _mask (child "Mask": full-screen RectTransform with TutorialMask and TouchFilter),
    /// _maskTouchFilter (the TouchFilter on Mask), _picker (child "Picker" after Mask: full-screen
    /// RectTransform with TutorialPicker), _touchIntercept (last child "TouchIntercept": full-screen
    /// RectTransform with a transparent TouchIntercept).
    /// </summary>
    public class TutorialView : MonoBehaviour
    {
        [SerializeField] private TutorialMask _mask;
        [SerializeField] private TouchFilter _maskTouchFilter;
        [SerializeField] private TutorialPicker _picker;
        [SerializeField] private TouchIntercept _touchIntercept;
        private UnityEvent _onMaskClick = new UnityEvent();

        public TutorialMask mask
        {
            get { return _mask; }
        }

        public TouchFilter maskTouchFilter
        {
            get { return _maskTouchFilter; }
        }

        public TutorialPicker picker
        {
            get { return _picker; }
        }

        public TouchIntercept touchIntercept
        {
            get { return _touchIntercept; }
        }

        /// <summary>
        /// A tap on the mask, outside the pass rects.
        /// </summary>
        public UnityEvent onMaskClick
        {
            get { return _onMaskClick; }
        }

        void OnDisable()
        {
            _picker.PutBack();
        }
    }
}
