/*
 * Shows a pointing hand at a tap target, which is either a fixed rectangle or a RectTransform it
 * follows every frame. The hand is placed at the target's lower-right corner, and its child hand
 * ping-pongs 50 units along the given direction.
 */
using UnityEngine;
using UAnimation;
using UnityEngine.UI;

public class TutorialHand :MonoBehaviour
{
    [SerializeField]
    GameObject _hand;

    Transform _followTransform;
    Vector2 _targetSize;

    public class ShowOptions
    {
        public Rect tapRect;
        public Transform followTransform;
        public Vector2 dir = Vector2.up;
    }
    public void Show (ShowOptions options)
    {
        gameObject.SetActive (true);

        _followTransform = options.followTransform;
        if (_followTransform == null)
        {
            _targetSize = options.tapRect.size;
            // A tapRect at (0, 0) with size 100 by 40 puts the hand at (100, 0), which is xMax and
            // yMin.
            transform.position = new Vector2(options.tapRect.xMax, options.tapRect.yMin);
        }
        else
        {
            // This cast throws if followTransform is not a RectTransform.
            _targetSize = ((RectTransform)_followTransform).rect.size;
        }

        _hand.transform.localPosition = Vector3.zero;
        Tween.Make(_hand, true)
            .Move(options.dir.normalized * 50)
            .Duration(1)
            .Mode(TweenMode.PingPong)
            .Go();
        
    }
    public void Hide ()
    {
        gameObject.SetActive (false);
        _followTransform = null;
    }

    private void Update()
    {
        if (_followTransform)
        {
            // Offsets by half the target size, to the right and down; this lands on the corner
            // only for a centred pivot at unit scale.
            transform.position = (_followTransform.position) + new Vector3(_targetSize.x/2, -_targetSize.y/2);
        }
    }
}
