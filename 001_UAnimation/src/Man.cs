/*
 * Walks an animated character along a list of positions, interpolating each segment in Update at
 * four segments per second, playing a facing animation per segment and looping a run sound on its
 * own channel. MoveByPath copies the path, snaps to its first point and advances to segment 1.
 * Each finished segment reports its index through the step callback. After the last one the
 * character stops, goes idle and fires the arrival callback once. SetModel has to run before Play,
 * because Play reads the config that SetModel loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Man : MonoBehaviour
{
    private const float MOVE_SPEED = 4f;
    [SerializeField]
    private Animator _animator;
    private AppConfig.CharacterConfig _cfg;
    private List<Vector2> _positionList = new List<Vector2>();
    private int _targetIndex;
    private float _t;
    private bool _running;
    private const string SOUND_CHANNEL = "MAN";
    private Action _onArrived;
    private Action<int> _onStepUpdate;

    public void SetModel(string modelName)
    {
        _animator.runtimeAnimatorController = ResManager.LoadCharacterAnimationController(modelName);
        _cfg = AppConfig.GetCharacterConfig(modelName);
    }

    public void Play(string name)
    {
        _animator.enabled = true;
        _animator.Play(name);
        // Models flagged negativeScaleForRight mirror horizontally for "right"; every other case
        // resets the scale so an earlier flip does not linger.
        if (_cfg.negativeScaleForRight && name == "right")
        {
            _animator.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            _animator.transform.localScale = Vector3.one;
        }
    }

    public void MoveByPath(List<Vector2> positionList, Action onArrived = null, Action<int> onStepUpdate = null)
    {
        _onArrived = onArrived;
        _onStepUpdate = onStepUpdate;
        _positionList.Clear();
        _positionList.AddRange(positionList);
        _targetIndex = 0;
        // positionList needs at least one point; with exactly one, NextPosition finishes at once
        // and onArrived fires inside this call.
        transform.localPosition = positionList[0];
        _running = true;
        ResManager.soundPlayer.Play("run.mp3", SOUND_CHANNEL);
        NextPosition();
    }

    public void Idle()
    {
        // Disabling the Animator leaves the last shown frame in place; Play turns it back on.
        _animator.enabled = false;
    }

    public void OnRelease()
    {
        StopMove();
    }

    private void UpdateDirection()
    {
        var to = _positionList[_targetIndex];
        var from = _positionList[_targetIndex - 1];
        var dt = to - from;
        if (Mathf.Abs(dt.x) > Mathf.Abs(dt.y))
        {
            if (dt.x > 0)
            {
                Play("right");
            }
            else
            {
                Play("left");
            }
        }
        else
        {
            if (dt.y > 0)
            {
                Play("up");
            }
            else
            {
                Play("down");
            }
        }
    }

    public bool isMoving
    {
        get
        {
            return _running;
        }
    }

    public int restStep
    {
        get
        {
            // Counts the remaining points including the current target: 5 points with target index
            // 2 gives 3, and 0 after arrival.
            return _positionList.Count - _targetIndex;
        }
    }

    public void StopMove()
    {
        ResManager.soundPlayer.Stop(SOUND_CHANNEL);
        _running = false;
        Idle();
    }

    private void NextPosition()
    {
        _t = 0;
        _targetIndex++;
        // A target index past the last point means the whole path is done.
        if (_targetIndex > _positionList.Count - 1)
        {
            StopMove();
            // The callback is cleared before it is invoked, so a new MoveByPath started from
            // inside it keeps its own arrival callback.
            var cb = _onArrived;
            _onArrived = null;
            cb?.Invoke();
        }
        else
        {
            UpdateDirection();
        }
    }

    private void Update()
    {
        if (!_running)
        {
            return;
        }

        _t += Time.deltaTime * MOVE_SPEED;
        if (_t > 1)
        {
            _t = 1;
        }

        // While running, _targetIndex is at least 1, so the previous point always exists.
        var fromPosition = _positionList[_targetIndex - 1];
        var toPosition = _positionList[_targetIndex];
        transform.localPosition = Vector2.Lerp(fromPosition, toPosition, _t);
        if (_t >= 1)
        {
            // The step callback receives the index of the point just reached, before the target
            // advances.
            _onStepUpdate?.Invoke(_targetIndex);
            NextPosition();
        }
    }
}
