/*
 * Moves a sprite from its current local position to a target by linear interpolation, advanced
 * frame by frame in Update, and tints it when it is flagged as sitting on a destination.
 */
using UnityEngine;

public class Box : MonoBehaviour
{
    private const int MOVE_SPEED = 4;
    private bool _running = false;
    private Vector2 _targetPosition;
    private Vector2 _fromPosition;
    private float _t;
    private SpriteRenderer _spriteRenderer;
    public SpriteRenderer spriteRenderer
    {
        get
        {
            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }
            return _spriteRenderer;
        }
    }

    public void MoveTo(Vector2 targetPosition)
    {
        // A new MoveTo during a move starts again from wherever the box currently sits and resets
        // progress.
        _fromPosition = transform.localPosition;
        _targetPosition = targetPosition;
        _running = true;
        _t = 0;
        ResManager.soundPlayer.Play("push_box.mp3");
    }

    public void SetIsOnDest(bool onDest)
    {
        if (onDest)
        {
            // Orange, slightly transparent tint marks the box as on a destination; the other
            // branch restores the untinted color.
            spriteRenderer.color = new Color(1f, 0.72f, 0f, 0.9f);
        }
        else
        {
            spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    public void StopMove()
    {
        _running = false;
    }

    public void OnRelease()
    {
        // Clears the destination tint and halts any move in progress.
        SetIsOnDest(false);
        StopMove();
    }

    private void Update()
    {
        if (!_running)
        {
            return;
        }

        // At MOVE_SPEED 4 progress reaches 1 after 0.25 s; clamping keeps the final Lerp exactly
        // on the target.
        _t += Time.deltaTime * MOVE_SPEED;
        if (_t > 1)
        {
            _t = 1;
        }

        transform.localPosition = Vector2.Lerp(_fromPosition, _targetPosition, _t);
        if (_t >= 1)
        {
            StopMove();
        }
    }
}
