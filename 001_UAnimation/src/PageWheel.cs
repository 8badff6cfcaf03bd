/*
 * Runs the daily reward wheel. On entry it draws COUNT weighted rewards, lays them out in a ring,
 * resets the wheel and refreshes the spin state. Spinning picks a random slot and tweens the wheel
 * through 100 full turns so that slot ends up at 90 degrees. The reward is then granted and the
 * reward page opened. AppData.todaySpinCount gates the spin button. While it is above zero, a
 * countdown runs to a few seconds past the next midnight, and its end re-checks the state.
 */
using System;
using System.Collections.Generic;
using UAnimation;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XEffects;
using XUI;

public class PageWheel : MonoBehaviour, IPagePostEnterHandler, IUIFocusHandler
{
	/// <summary>
	/// Number of slots; the 45-degree sector angle used below equals 360 / COUNT.
	/// </summary>
	private const int COUNT = 8;

	[SerializeField]
	private GameObject PrefabSpinItem;

	[SerializeField]
	private RectTransform _wheel;

	[SerializeField]
	private GameObject _handler;

	[SerializeField]
	private Button _mask;

	[SerializeField]
	private Button buttonSpin;

	public GameObject timeCounterNode;

	public TimeCounter timeCounter;

	private List<SpinItem> _items = new List<SpinItem>();

	private List<WheelConfigs.WheelItem> _configs;

	/// <summary>
	/// This flag is set after each spin and cleared on the next focus gain.
	/// </summary>
	private bool _requestNotificationPermission;

	private bool _spinRunning;

	private void Start()
	{
		buttonSpin.onClick.AddListener(delegate
		{
			// A spin is allowed only while today's count is zero or below; OnSpinEnd raises the
			// count after each spin.
			if (AppData.todaySpinCount <= 0)
			{
				Spin();
			}
		});
		_mask.onClick.AddListener(delegate
		{
			// The page cannot be dismissed mid-spin, because the spin's completion still grants
			// the reward and opens the reward page.
			if (!_spinRunning)
			{
				this.GetScene().RemovePageAsync(name);
			}
		});
		timeCounter.onEnd += delegate
		{
			UpdateSpinUI();
		};
	}

	private void OnSpinBegin()
	{
		_spinRunning = true;
	}

	private void OnSpinEnd()
	{
		_spinRunning = false;
		AppData.todaySpinCount++;
		UpdateSpinUI();
	}

	private void Spin()
	{
		if (_spinRunning)
		{
			return;
		}
		OnSpinBegin();
		ResManager.soundPlayer.Play("spin.mp3");
		int idx = UnityEngine.Random.Range(0, COUNT);
		WheelConfigs.WheelItem cfg = _configs[idx];
		float sectorAngle = 45f;
		// Slot i sits at 22.5 + 45i degrees. Adding 67.5 - 45i brings it to 90 degrees. For
		// example, idx 2 gives 35977.5, which is 337.5 modulo 360, and 112.5 + 337.5 = 450, which
		// is 90 degrees.
		float targetAngle = 36000f + sectorAngle * 1.5f - idx * sectorAngle;
		Tween.Make(_wheel.gameObject).ValueTo(0f, targetAngle, delegate(float value)
		{
			_wheel.transform.localEulerAngles = new Vector3(0f, 0f, value);
		}).Duration(3.5f)
			.Ease(Tween.EaseFunc.EaseInOutQuad)
			.Go(delegate
			{
				_spinRunning = false;
				if (cfg.type == AppConfig.RewardType.Puzzle)
				{
					// Only puzzle and tool rewards are added to AppData here; the reward page
					// itself only displays the result.
					AppData.AddCharacterPuzzleCount(cfg.nameID, 1, true);
				}
				else if (cfg.type == AppConfig.RewardType.Tool)
				{
					AppData.AddToolCount(cfg.nameID, 1);
				}
				this.GetScene().ToPageAsync(new PageTransactionOptions
				{
					toPageName = "PageRewardGet",
					userData = new PageRewardGet.EnterData
					{
						nameID = cfg.nameID,
						rewardType = cfg.type
					}
				});
				ResManager.soundPlayer.Play("reward.mp3");
				// This raises today's spin count and refreshes the UI, which greys the button and
				// starts the countdown.
				OnSpinEnd();
				_requestNotificationPermission = true;
				Debug.Log(idx + ":" + cfg.type + ":" + cfg.nameID);
			});
	}

	private void ResetWheel()
	{
		// Matches the first slot's 22.5-degree offset; a spin tween still starts from 0.
		_wheel.transform.localEulerAngles = new Vector3(0f, 0f, 22.5f);
	}

	public void OnPagePostEnter(PageTranscationContext ctx)
	{
		_configs = WheelConfigs.GenerateWheelItems(COUNT);
		float sectorAngle = 45f;
		float radius = 274f;
		for (int i = 0; i < _configs.Count; i++)
		{
			SpinItem spinItem = null;
			if (i >= _items.Count)
			{
				spinItem = UnityEngine.Object.Instantiate(PrefabSpinItem, _wheel).GetComponent<SpinItem>();
				_items.Add(spinItem);
			}
			else
			{
				spinItem = _items[i];
			}
			// Slot centers are 22.5, 67.5 and so on. For example, slot 0 lands at about (253, 105)
			// on radius 274. It is rotated by angle - 90 so its top points outward from the hub.
			float angle = sectorAngle / 2f + sectorAngle * i;
			float f = Mathf.Deg2Rad * angle;
			float x = Mathf.Cos(f) * radius;
			float y = Mathf.Sin(f) * radius;
			spinItem.transform.localPosition = new Vector3(x, y, 0f);
			spinItem.transform.localEulerAngles = new Vector3(0f, 0f, angle - 90f);
			spinItem.SetConfig(_configs[i]);
		}
		ResetWheel();
		UpdateSpinUI();
		PlayShowAnimation();
	}

	private void UpdateSpinUI()
	{
		int todaySpinCount = AppData.todaySpinCount;
		Debug.Log("Today Spin Count:" + todaySpinCount);
		timeCounterNode.SetActive(todaySpinCount > 0);
		buttonSpin.GetComponent<UIEffect>().enableGrey = todaySpinCount > 0;
		if (todaySpinCount > 0)
		{
			// The extra 3 seconds lets the countdown end just after the day rolls over, so the
			// re-check sees the new day's count.
			double totalSeconds = (AppData.GetNextDayZeroTime() + TimeSpan.FromSeconds(3.0) - DateTime.Now).TotalSeconds;
			timeCounter.Begin((float)totalSeconds);
		}
	}

	private void PlayShowAnimation()
	{
		// The handler drops from 1741 to 741 after a short delay while the wheel grows from zero
		// scale.
		_handler.transform.localPosition = new Vector3(0f, 1741f, 0f);
		Tween.Make(_handler).MoveTo(new Vector3(0f, 741f, 0f))
			.Delay(0.3f)
			.Ease(Tween.EaseFunc.EaseOutBack)
			.Duration(0.5f)
			.Go();
		_wheel.transform.localScale = new Vector3(0f, 0f, 1f);
		Tween.Make(_wheel.gameObject).ScaleTo(Vector3.one).Duration(0.5f)
			.Go();
	}

	public void OnUIFocusChanged(bool focused)
	{
		if (focused && _requestNotificationPermission)
		{
			_requestNotificationPermission = false;
		}
	}
}
