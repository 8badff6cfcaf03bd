/*
 * Shows a row of star images: the first totalStarCount are visible, and the first enableStarCount
 * use the enabled sprite. It can also play a staggered pop-in of the visible stars. PlayAnimation
 * reads the counts stored by Set, so Set must be called first.
 */
using UnityEngine;
using UnityEngine.UI;
using Unity.XAssets;
using UAnimation;

public class StarGroup : MonoBehaviour
{
    [SerializeField]private Sprite spriteEnable;
    [SerializeField]private Sprite spriteDisable;

    [SerializeField]private Image[] _stars;
    private int _enableCount;
    private int _totalCount;

    public void Set(int enableStarCount, int totalStarCount)
    {
        _enableCount = enableStarCount;
        _totalCount = totalStarCount;

        // Every image is reset to full scale, so a star left at zero by an earlier animation still
        // shows.
        for (var i = 0; i < _stars.Length; ++i)
        {
            var star = _stars[i];
            star.transform.localScale = Vector3.one;
            star.gameObject.SetActive(i < totalStarCount);
            star.sprite = (i < enableStarCount) ? spriteEnable : spriteDisable;
        }
    }

    public void PlayAnimation()
    {
        for (var i = 0; i < _totalCount; ++i)
        {
            var star = _stars[i];
            star.transform.localScale = Vector3.zero;

            // Each star scales up from zero over 0.2 s, starting 0.1 s after the previous one;
            // with 3 stars the last finishes at 0.4 s.
            Tween.Make(star.gameObject).ScaleTo(Vector3.one)
                .Ease(Tween.EaseFunc.EaseOutBack)
                .Duration(0.2f)
                .Delay(i * 0.1f)
                .Go();
        }
    }
}
