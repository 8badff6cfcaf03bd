/*
 * A clickable chest icon with three states. Assigning the state swaps the sprite (closed for
 * Disable and Enable, open for Opened) and turns the grey effect on only in Disable. A click in
 * Enable moves the chest to Opened and then raises onOpen; clicks in other states do nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XEffects;

public class MilestoneChest : MonoBehaviour
{
    public enum State
    {
        Disable,
        Enable,
        Opened
    }

    [SerializeField] private Sprite spriteOpen;
    [SerializeField] private Sprite spriteClose;
    [SerializeField] private Image _icon;


    public event UnityAction onOpen;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            if (state == State.Enable)
            {
                state = State.Opened;

                onOpen?.Invoke();
            }
        });
    }

    public RectTransform rectTransform => transform as RectTransform;

    private State? _state;

    private void InitializeIfNot()
    {
    }

    public State state
    {
        get
        {
            // The first read with no value yet goes through the setter, so the sprite and grey
            // effect get applied.
            if (!_state.HasValue)
            {
                state = State.Disable;
            }

            return _state.Value;
        }
        set
        {
            // A null _state never equals a value, so the first assignment always updates the
            // visuals.
            if (_state == value)
            {
                return;
            }

            _state = value;

            _icon.sprite = (value == State.Disable || value == State.Enable) ? spriteClose : spriteOpen;
            GetComponent<UIEffect>().enableGrey = value == State.Disable;
        }
    }
}
