/*
 * Handles the mute toggle button. Each click flips the stored AppData.soundMute, greys the button
 * and shows the line image while muted, and applies the same flag to SoundPlayer.muteAll.
 */
using UnityEngine;
using UnityEngine.UI;
using XAudios;
using XEffects;

public class SoundCtrl : MonoBehaviour
{
    public Image line;

    void Start()
    {
        SetMute(AppData.soundMute);

        GetComponent<Button>().onClick.AddListener(() =>
        {
            AppData.soundMute = !AppData.soundMute;
            SetMute(AppData.soundMute);
            SoundPlayer.muteAll = AppData.soundMute;
        });
    }

    void SetMute(bool mute)
    {
        GetComponent<UIEffect>().enableGrey = mute;
        line.gameObject.SetActive(mute);
    }
}
