/*
 * Shows a tutorial overlay page. When the page finishes entering, the EnterData passed as user
 * data decides several things: which UI objects are lifted above the mask, which areas are cut out
 * of it, whether the text box and guide role appear, and where the pointing hand goes. Cut-outs
 * that pass touches get pooled TouchPassRect objects, registered with the mask's touch filter and
 * returned to the static pool on the next entry. Taps on the mask or on intercepted objects remove
 * the page from its scene and then run the caller's onHide callback. The message box is shifted
 * vertically when it would cover the first picked-up object.
 */
using Unity.XAssets;
using MS.UGUIExt;
using MS.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using XUI;

public class PageTutorial : MonoBehaviour, IPagePostEnterHandler
{
    /// <summary>
    /// Static, so one pool of pass rects is shared by every PageTutorial instance. Rects are
    /// requested once per touch-passing cull and released when a later entry clears the filter.
    /// </summary>
    private static ComponentAssetsPool<TouchPassRect> _passRectsPool = new ComponentAssetsPool<TouchPassRect>(ResManager.PrefabRoot + "/PassRect.prefab");

    public enum GuideRolePosition
    {
        Hidden,
        LeftTop,
        RightTop,
        LeftBottom,
        RightBottom,
    }

    /// <summary>
    /// Per-entry settings read from the transition's userData. The arrays may be null, and a null
    /// text hides the text box.
    /// </summary>
    public class EnterData
    {
        public string[] pickUpTags;
        public GameObject[] pickUpGameObjects;
        public bool dummyLeavedForPickUps;
        
        public Cull[] culls;

        public string text;
        public GuideRolePosition rolePosition;
        public bool tapToHide = true;
        public bool showHand = true;
        public UnityEngine.Events.UnityAction onHide;
    }

    /// <summary>
    /// One cut-out in the mask. When gameObject is set, that object is the cut shape and is moved
    /// to position; otherwise sprite, position and size describe it. passTouch also lets touches
    /// through a rect of that size centred on position.
    /// </summary>
    public class Cull
    {
        public Sprite sprite;
        public Vector2 position;
        public Vector2 size;
        public GameObject gameObject;
        public bool passTouch = true;
    }

    [SerializeField] private TutorialView _tutorialView;
    [SerializeField] private TMPro.TextMeshProUGUI _text;
    [SerializeField] private GameObject _textBoxNode;

    [SerializeField] private GameObject _guideRole;

    [SerializeField] private TutorialHand _hand;

    /// <summary>
    /// Data of the latest entry, kept so the click handlers can read tapToHide and onHide. It is
    /// null when the page was entered without EnterData.
    /// </summary>
    private PageTutorial.EnterData _data;

    void Start()
    {
        // A mask tap hides the page only if tapToHide is set, or when no EnterData was given.
        _tutorialView.onMaskClick.AddListener(() =>
        {
            if(_data == null || _data.tapToHide)
            {
                HideSelf();
            }
        });

        // Intercepted clicks on anything other than the mask always hide the page. Clicks on the
        // mask itself are left to the listener above, so tapToHide is respected there.
        _tutorialView.touchIntercept.onClickIntercept += (GameObject go, PointerEventData eventData) => 
        {
            if (go == _tutorialView.mask.gameObject)
            {
                return;
            }

            HideSelf();
        };
    }

    private void HideSelf()
    {
        // The page is removed by its GameObject name before onHide runs, so the callback runs
        // after the removal has been requested.
        this.GetScene().RemovePageAsync(name);

        if (_data != null)
        {
            _data.onHide?.Invoke();
        }
    }

    public void OnPagePostEnter(PageTranscationContext ctx)
    {
        var data = ctx.userData as EnterData;
        _data = data;
        if (data != null)
        {
            // tapTransform records the first picked-up target and tapRect the first touch-passing
            // cull; both steer the hand.
            Rect? tapRect = null;
            Transform tapTransform = null;
            if (data.pickUpTags != null)
            {
                foreach (var tag in data.pickUpTags)
                {
                    var target = _tutorialView.picker.PickUpWithTag(tag);

                    if (tapTransform == null)
                    {
                        tapTransform = target.transform; ;
                    }
                }
            }

            if (data.pickUpGameObjects != null)
            {
                foreach (var go in data.pickUpGameObjects)
                {
                    _tutorialView.picker.PickUp(go, _data.dummyLeavedForPickUps);
                    if (tapTransform == null)
                    {
                        tapTransform = go.transform;
                    }
                }
            }

            if (data.text != null)
            {
                _textBoxNode.SetActive(true);

                _text.text = data.text;
            }
            else
            {
                _textBoxNode.SetActive(false);
            }

            if (data.rolePosition == GuideRolePosition.Hidden)
            {
                _guideRole.SetActive(false);
            }
            else
            {
                _guideRole.SetActive(true);
            }

            // Pass rects from the previous entry go back to the pool before the filter's list is
            // cleared, since that list is the only place they are tracked here.
            foreach (var go in _tutorialView.maskTouchFilter.passObjects)
            {
                ReleasePassRect(go as TouchPassRect);
            }
            _tutorialView.maskTouchFilter.ClearPassObjects();
            _tutorialView.mask.ClearCulls();
            if (data.culls != null)
            {
                foreach (var cullData in data.culls)
                {
                    if (cullData.gameObject)
                    {
                        _tutorialView.mask.AddCull(cullData.gameObject);
                        // A GameObject cull is placed at position in local space with its scale
                        // reset; size is not applied to it.
                        cullData.gameObject.transform.localPosition = cullData.position;
                        cullData.gameObject.transform.localScale = Vector3.one;
                    }
                    else
                    {
                        _tutorialView.mask.AddCull(cullData.sprite, cullData.position, cullData.size);
                    }

                    if (cullData.passTouch)
                    {
                        var passRect = RequestPassRect();
                        passRect.transform.position = cullData.position;
                        passRect.size = cullData.size;
                        _tutorialView.maskTouchFilter.AddPassObject(passRect);

                        if (!tapRect.HasValue)
                        {
                            // position is the cull's centre, so the rect starts half a size down
                            // and left. For example, position (100,200) and size (50,40) give
                            // Rect(75,180,50,40).
                            var pos = cullData.position;
                            var size = cullData.size;
                            tapRect = new Rect(pos.x - size.x / 2f,
                                pos.y - size.y / 2f, size.x, size.y);
                        }
                    }
                }
            }

            if (tapTransform || tapRect.HasValue)
            {
                // The hand follows tapTransform when there is one and also gets tapRect, which is
                // a default Rect when no touch-passing cull existed.
                _hand.Show(new TutorialHand.ShowOptions() {
                    followTransform = tapTransform,
                    tapRect = tapRect.GetValueOrDefault(),
                    dir = new Vector2(-1, 1),
                });
            }
            else
            {
                _hand.Hide();
            }

            // Only a RectTransform target can shift the message box.
            AdjustMessageBoxPosition(tapTransform as RectTransform, tapRect.GetValueOrDefault());
        }
    }


    private void AdjustMessageBoxPosition(RectTransform tapTransform, Rect tapRect)
    {
        if (!_textBoxNode.activeSelf)
        {
            return;
        }

        var dialog = _textBoxNode.transform as RectTransform;
        // The box is reset to a fixed anchored position first, so each entry starts from the same
        // place before any shift.
        dialog.anchoredPosition = new Vector2(-81, -595);

        var canvas = dialog.GetComponentInParent<Canvas>().rootCanvas;
        var uiRect = canvas.transform as RectTransform;
        // Maps the dialog's local space into the root canvas, so dialogCenter shows whether the
        // box sits below (y < 0) or above the canvas centre.
        var matrix = uiRect.worldToLocalMatrix * dialog.localToWorldMatrix;

        var dialogCenter = matrix.MultiplyPoint3x4(Vector3.zero);
        var dialogSize = dialog.rect.size;
        var dialogRect = new Rect(-dialogSize.x / 2f, -dialogSize.y / 2f, dialogSize.x, dialogSize.y);

        if (tapTransform)
        {
            // The target's bounds are expressed in the dialog's local space. Only its min or max
            // corner falling inside the box counts as overlap.
            var tapCenter = (Vector2)dialog.worldToLocalMatrix.MultiplyPoint3x4(tapTransform.position);
            var tapSize = tapTransform.rect.size;
            var tapMin = tapCenter - tapSize / 2f;
            var tapMax = tapCenter + tapSize / 2f;
            if (dialogRect.Contains(tapMin) || dialogRect.Contains(tapMax))
            {
                if (dialogCenter.y < 0)
                {
                    // 移动到上面
                    var offset = tapMax.y - dialogRect.min.y;
                    // Raising by tapMax.y - dialogRect.min.y puts the box's bottom edge level with
                    // the target's top edge.
                    dialog.anchoredPosition += new Vector2(0, offset);
                }
                else
                {
                    // 移动到下面
                    var offset = tapMin.y - dialogRect.max.y;
                    // Lowering by this negative offset puts the box's top edge level with the
                    // target's bottom edge.
                    dialog.anchoredPosition += new Vector2(0, offset);
                }
            }
        }
    }

    static TouchPassRect RequestPassRect()
    {
        return _passRectsPool.Request();
    }

    static void ReleasePassRect(TouchPassRect rect)
    {
        _passRectsPool.Release(rect);
    }
}
