/*
 * Runs a countdown label. Begin stores a wall-clock target that many seconds ahead and starts the
 * counter. Each Update recomputes the whole seconds left from DateTime.Now, clamped at zero, and
 * rewrites the text only when that whole-second value changes. Reaching zero stops the counter and
 * raises onEnd.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class TimeCounter : MonoBehaviour
{
    [SerializeField]
    TMPro.TextMeshProUGUI _text;

    float _seconds;
    int _secondsInt;
    bool _running;

    DateTime _targetTime;

    public event UnityAction onEnd;

    public void Begin(float seconds)
    {
        _seconds = seconds;
        _running = true;

        _targetTime = DateTime.Now + TimeSpan.FromSeconds(_seconds);
    }


    public bool isRunning
    {
        get
        {
            return _running;
        }
    }

    void End()
    {
        _running = false;

        if (onEnd != null)
        {
            onEnd();
        }
    }

    void Update()
    {
        if (_running)
        {
            // The label is refreshed, and zero is detected, only when the value differs from the
            // last one shown. Begin does not reset _secondsInt, so a run that starts on the same
            // whole second as the last value shown redraws only at the next change.
            if (_secondsInt != (int)_seconds)
            {
                _secondsInt = (int)_seconds;
                TimeSpan t = TimeSpan.FromSeconds(_secondsInt);
                // Shows the hours component, minutes and seconds, so 3725 s is shown as "1h 2m
                // 5s". Whole days are not shown.
                _text.text = t.ToString(@"h'h 'm'm 's's'");
                if (_secondsInt == 0)
                {
                    End();
                }
            }

            // Remaining time is computed after the display check, so the label shows the previous
            // frame's value.
            _seconds = (int)(_targetTime - DateTime.Now).TotalSeconds;
            if (_seconds < 0)
            {
                _seconds = 0;
            }
        }
    }
}
