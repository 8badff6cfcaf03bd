/*
 * Acts as a play, pause and replay toggle button for the replay view. Clicks either flip the
 * paused flag and raise onPauseChanged, or, once marked as ended, clear that mark and raise
 * onRestart. The icon changes only through AsPlaying, AsPaused and AsEnd, which listeners call in
 * response.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ReplayControlButton : MonoBehaviour
{
	[SerializeField]
	private Sprite _iconPlay;

	[SerializeField]
	private Sprite _iconPause;

	[SerializeField]
	private Sprite _iconReplay;

	[SerializeField]
	private Image _imgIcon;

	private bool _paused = true;

	private bool _end;

	public bool paused => _paused;

	public event Action<bool> onPauseChanged;

	public event Action onRestart;

	private void Start()
	{
		GetComponent<Button>().onClick.AddListener(delegate
		{
			// After AsEnd, a click means restart, and the paused flag is left as is. The listener
			// is expected to resume playback.
			if (_end)
			{
				_end = false;
				if (this.onRestart != null)
				{
					this.onRestart();
				}
			}
			else
			{
				// The flag flips here, but the icon changes only when a listener calls AsPlaying
				// or AsPaused.
				_paused = !_paused;
				if (this.onPauseChanged != null)
				{
					this.onPauseChanged(_paused);
				}
			}
		});
	}

	public void Reset()
	{
		AsPaused();
		_end = false;
	}

	public void AsPlaying()
	{
		_imgIcon.sprite = _iconPause;
		_paused = false;
	}

	public void AsPaused()
	{
		_imgIcon.sprite = _iconPlay;
		_paused = true;
	}

	public void AsEnd()
	{
		_imgIcon.sprite = _iconReplay;
		_paused = true;
		_end = true;
	}
}
