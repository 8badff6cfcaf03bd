/*
 * Shows a tutorial overlay when one button is clicked and hides it when button1 is clicked.
 * Showing it picks up two buttons, cuts two 250-by-250 sprite holes at the cull regions' local
 * positions, and lets touches through the first region.
 */
using MS.UGUIExt;
using UnityEngine;
using UnityEngine.UI;

namespace MS.Tutorial.Example
{
    public class TutorialViewExample : MonoBehaviour
    {
        public Sprite spriteForCull;
        public Button buttonShowTutorial;
        public Button button1;
        public Button buttonInLayout;
        public RectTransform cullRegion1;
        public RectTransform cullRegion2;
        public TutorialView tutorialView;

        void Start()
        {
            // Added only once, at startup, so the same component is reused as the pass object on
            // every show.
            var passRect = cullRegion1.gameObject.AddComponent<TouchPassRect>();

            buttonShowTutorial.onClick.AddListener(() =>
            {
                tutorialView.gameObject.SetActive(true);
                tutorialView.picker.PickUp(button1.gameObject, false);
                tutorialView.picker.PickUp(buttonInLayout.gameObject, true);
                // Clearing first keeps repeated clicks from stacking duplicate culls, and the same
                // holds for the pass objects cleared below.
                tutorialView.mask.ClearCulls();
                tutorialView.mask.AddCull(spriteForCull, cullRegion1.localPosition, new Vector2(250, 250));
                tutorialView.mask.AddCull(spriteForCull, cullRegion2.localPosition, new Vector2(250, 250));
                tutorialView.maskTouchFilter.ClearPassObjects();
                tutorialView.maskTouchFilter.AddPassObject(passRect);
            });

            button1.onClick.AddListener(() => tutorialView.gameObject.SetActive(false));
        }
    }
}
