/*
 * Handles the main menu page. It keeps the EnterData passed on entry. While focused, it binds
 * Escape to the exit dialog. The start button closes this page and then runs the stored onStart
 * callback.
 */
using MS.CommonUtils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XUI;

public class PageMenu : MonoBehaviour, IPagePostEnterHandler, IUIFocusHandler
{
	public class EnterData
	{
		public UnityAction onStart;
	}

	public Button buttonStart;

	private EnterData _data;

	public void OnPagePostEnter(PageTranscationContext ctx)
	{
		_data = ctx.userData as EnterData;
	}

	public void OnUIFocusChanged(bool focused)
	{
		// Escape is registered only while the page has focus, so another focused page does not
		// also open the exit dialog.
		if (focused)
		{
			AppInputRegister.RegisterKeyEvent(KeyCode.Escape, KeyboardEventType.KeyDown, OnKeybackDown);
		}
		else
		{
			AppInputRegister.UnregisterKeyEvent(KeyCode.Escape, KeyboardEventType.KeyDown, OnKeybackDown);
		}
	}

	private void OnKeybackDown()
	{
		GameUtil.DisplayExitDialog();
	}

	private void Start()
	{
		buttonStart.onClick.AddListener(delegate
		{
			// The page is removed before onStart runs; onStart comes from the EnterData supplied
			// when the page was opened.
			this.GetScene().RemovePageAsync(name);
			if (_data.onStart != null)
			{
				_data.onStart();
			}
		});
	}
}
