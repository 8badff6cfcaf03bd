/*
 * Turns clicks on the stage into walks or box pushes. Each successful move is stored twice: in
 * RevertSystem for undo and in the replay recorder. Undo pops both so they stay in step. BindStage
 * must run before any click, because it sets the stage and resets both records. When every box is
 * on a destination, the recorder's score is saved and onPass is raised.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RevertSystem
{
    /// <summary>
    /// Positions are stored as astarMap IDs. stepCount is filled only for Walk, and
    /// manFromPositionID only for Box.
    /// </summary>
    public class Step
    {
        public StepType type;
        public int fromPositionID;
        public int toPositionID;

        public int stepCount;
        public int manFromPositionID;
    }

    public enum StepType
    {
        Walk,
        Box
    }

    private System.Collections.Generic.List<Step> _steps = new System.Collections.Generic.List<Step>();

    public void Walk(int fromPositionID, int toPositionID, int stepCount)
    {
        _steps.Add(new Step
        {
            type = StepType.Walk
            , fromPositionID = fromPositionID
            , toPositionID = toPositionID
            , stepCount = stepCount
        });
    }

    public void MoveBox(int fromPositionID, int toPositionID, int manFromPositionID)
    {
        _steps.Add(new Step
        {
            type = StepType.Box
            , fromPositionID = fromPositionID
            , toPositionID = toPositionID
            , manFromPositionID = manFromPositionID
        });
    }

    /// <summary>
    /// Last in, first out; returns null when there is nothing to undo.
    /// </summary>
    public Step PopStep()
    {
        if (_steps.Count == 0)
        {
            return null;
        }

        var step = _steps[_steps.Count - 1];
        _steps.RemoveAt(_steps.Count - 1);
        return step;
    }

    public void Clear()
    {
        _steps.Clear();
    }
}

public class StageTouch : MonoBehaviour, IPointerDownHandler,
    IPointerClickHandler, IPointerUpHandler
{
    public event System.Action onPass;

    private StageRenderer _stage;


    private ReplayManager.Recoder _recorder;

    // 撤回操作记录
    private RevertSystem _revertSystem = new RevertSystem();


    /// <summary>
    /// Each bind clears the undo history and starts a new recorder for the level.
    /// </summary>
    public void BindStage(StageRenderer stage, AppConfig.LevelIdentifier levelIdentifier)
    {
        _stage = stage;
        _revertSystem.Clear();
        _recorder = ReplayManager.CreateRecorder(levelIdentifier);
    }

    /// <summary>
    /// The score saved is the stage's step count when the level is passed.
    /// </summary>
    private void OnPassGame()
    {
        _recorder.SetScore(_stage.step);
        ReplayManager.SaveRecord(_recorder);

        onPass?.Invoke();
    }

    // 屏幕空间转为物理空间(储存位置)
    private Vector2Int? PickTileIndex(PointerEventData eventData)
    {
        var point = eventData.position;

        // Uses the root canvas camera to convert the click point; a null tile index makes
        // OnPointerClick ignore the click.
        var worldPosition = GetComponentInParent<Canvas>().rootCanvas.worldCamera.ScreenToWorldPoint(point);
        return _stage.PickTileIndex(worldPosition);
    }


    // ◊撤回操作（踢出最后）
    public void RevertStep()
    {
        // Reverses the most recent move and drops its recorded step; does nothing when the history
        // is empty.
        var step = _revertSystem.PopStep();
        if (step != null)
        {
            // 撤消操作

            if (step.type == RevertSystem.StepType.Walk)
            {
                // Walk
                var p = _stage.astarMap.IDToPosition(step.fromPositionID);
                _stage.BackManTo(p, step.stepCount);
            }
            else if (step.type == RevertSystem.StepType.Box)
            {
                // Box
                var from = _stage.astarMap.IDToPosition(step.fromPositionID);
                var to = _stage.astarMap.IDToPosition(step.toPositionID);
                var manFromPosition = _stage.astarMap.IDToPosition(step.manFromPositionID);

                // The box goes back from to to from, and the man goes back to where he stood
                // before the push.
                _stage.BackBoxTo(to, from, manFromPosition);
            }

            // 撤消记录
            _recorder.Pop();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        var tileIndex = PickTileIndex(eventData);

        if (tileIndex == null)
        {
            return;
        }

        var position = tileIndex.Value;
        // Read before the move so undo knows the man's starting cell.
        var manPositionID = _stage.astarMap.PositionToID(_stage.mapData.manPosition);
        {
            // For a box this is the box's origin; for a walk it is the destination.
            var targetPositionID = _stage.astarMap.PositionToID(position);

            // do walk
            if (_stage.mapData.IsBoxAt(position.x, position.y))
            {
                // 点击的是箱子
                var move = _stage.TryMoveBox(position, out var target, () =>
                {
                    if (_stage.IsAllBoxOnDest())
                    {
                        // On Pass Game
                        OnPassGame();
                    }
                });
                // The pass check runs in TryMoveBox's callback after the push. Undo and replay
                // record only pushes that succeeded, using the box's target from the out value.
                if (move)
                {
                    var boxToPositionID = _stage.astarMap.PositionToID(target);
                    _revertSystem.MoveBox(targetPositionID, boxToPositionID, manPositionID);


                    // Record Step
                    _recorder.AddStep(LevelAnswers.StepType.Move, targetPositionID);
                }
            }
            else
            {
                // 点击的是走路
                var walkResult = _stage.MoveManTo(position, null);
                // A walk is recorded only on success, along with its step count for BackManTo.
                if (walkResult.success)
                {
                    // Recordstep 
                    _revertSystem.Walk(manPositionID, targetPositionID, walkResult.stepCount);


                    _recorder.AddStep(LevelAnswers.StepType.Walk, targetPositionID);
                }
            }
        }
    }
}
