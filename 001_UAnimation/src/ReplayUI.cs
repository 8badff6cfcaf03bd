/*
 * Plays back a recorded replay step by step on a StageRenderer. Show places the control button
 * over the stage center. The first unpause moves the button to the stage's bottom-right corner and
 * starts playback. Resume starts a chain in which each step's completion callback runs the next
 * step. Pausing only flips the button state, so the chain stops at the next step boundary.
 * Reaching the end shows the replay icon and the end button. Restarting rewinds to step 0, calls
 * the caller's restart action and resumes.
 */
using System;
using System.Collections.Generic;
using UAnimation;
using UnityEngine;
using UnityEngine.UI;

public class ReplayUI : MonoBehaviour
{
	[SerializeField]
	private ReplayControlButton _playButton;

	[SerializeField]
	private Button _endButton;

	private bool _isFirstPlay = true;

	private List<LevelAnswers.Step> _steps;

	private StageRenderer _stage;

	private int _stepIndex;

	private Action _onRestart;

	private Action _onBack;

	private ReplayManager.Replay _replay;

	private void Start()
	{
		_playButton.onPauseChanged += delegate(bool paused)
		{
			if (!paused)
			{
				if (_isFirstPlay)
				{
					_isFirstPlay = false;
					StartPlay();
				}
				else
				{
					Resume();
				}
			}
			else
			{
				Pause();
			}
		};
		_playButton.onRestart += delegate
		{
			_stepIndex = 0;
			if (_onRestart != null)
			{
				_onRestart();
			}
			Resume();
		};
		_endButton.onClick.AddListener(delegate
		{
			if (_onBack != null)
			{
				_onBack();
			}
		});
	}

	private Vector2 ConvertWorldPositionToLocal(Vector2 worldPosition)
	{
		// This converts the world point to screen space with the root canvas camera, then into the
		// parent rect's local space. It returns zero if the conversion fails.
		Camera worldCamera = GetComponentInParent<Canvas>().rootCanvas.worldCamera;
		Vector2 point = RectTransformUtility.WorldToScreenPoint(worldCamera, worldPosition);
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, point, worldCamera, out var localPoint))
		{
			return localPoint;
		}
		Debug.LogError("ConvertWorldPositionToLocal");
		return Vector2.zero;
	}

	public void Show(ReplayManager.Replay replay, StageRenderer stage, Action onRestart, Action onBack)
	{
		_onRestart = onRestart;
		gameObject.SetActive(true);
		_isFirstPlay = true;
		_playButton.Reset();
		_playButton.transform.localPosition = ConvertWorldPositionToLocal(stage.center);
		_playButton.transform.localScale = Vector3.zero;
		Tween.Make(_playButton.gameObject).ScaleTo(Vector3.one).Duration(0.5f)
			.Ease(Tween.EaseFunc.EaseOutBack)
			.Go();
		_replay = replay;
		_stage = stage;
		_stepIndex = 0;
		_endButton.gameObject.SetActive(false);
		_onBack = onBack;
	}

	private Vector2Int TileIndexFromInt(int gridIndex)
	{
		MapData mapData = _stage.mapData;
		// Grid indexes are row-major. For example, with width 5, index 12 gives column 2 and row
		// 2.
		int y = Mathf.FloorToInt(gridIndex / mapData.GetWidth());
		return new Vector2Int(gridIndex % mapData.GetWidth(), y);
	}

	private void MovePlayButtonToCorner()
	{
		Vector2 cornerPosition = ConvertWorldPositionToLocal(_stage.rightBottom);
		// This offsets the button 100 units left and up from the stage's bottom-right corner, and
		// the tween shrinks it to 0.3 scale.
		cornerPosition += new Vector2(-100f, 100f);
		Tween.Make(_playButton.gameObject).Duration(0.5f).MoveTo(cornerPosition)
			.ScaleTo(new Vector3(0.3f, 0.3f, 1f))
			.Go();
	}

	private void StartPlay()
	{
		MovePlayButtonToCorner();
		Resume();
	}

	private void OnPlayEnd()
	{
		_playButton.AsEnd();
		// The next unpause after a restart moves the button again only if playback goes through
		// the first-play path.
		_isFirstPlay = true;
		_endButton.gameObject.SetActive(true);
	}

	private bool isEnd => _stepIndex >= _replay.stepCount;

	private void ExecuteStep(Action callback)
	{
		// A pause takes effect here, after the step in progress has finished. The index is left
		// unchanged, so Resume continues from it.
		if (_playButton.paused)
		{
			return;
		}
		if (isEnd)
		{
			OnPlayEnd();
			return;
		}
		LevelAnswers.Step step = _replay.GetStep(_stepIndex);
		if (step.stepType == LevelAnswers.StepType.Move)
		{
			_stage.TryMoveBox(TileIndexFromInt(step.gridIndex), out var _, delegate
			{
				callback();
			});
		}
		else if (step.stepType == LevelAnswers.StepType.Walk && !_stage.MoveManTo(TileIndexFromInt(step.gridIndex), delegate
		{
			callback();
		}).success)
		{
			Debug.LogErrorFormat("Man move failed in replay");
			Debug.LogFormat("total step count = {0},current index = {1}", _replay.stepCount, _stepIndex);
		}
		// The index advances as soon as a step starts, before its animation completes, so the
		// callback always executes the following step.
		_stepIndex++;
	}

	private void Pause()
	{
		_playButton.AsPaused();
	}

	private void Resume()
	{
		_playButton.AsPlaying();
		Action onStepComplete = null;
		// The delegate refers to itself through a variable, so each completed step schedules the
		// next one until paused or ended.
		onStepComplete = delegate
		{
			ExecuteStep(onStepComplete);
		};
		ExecuteStep(onStepComplete);
	}
}
