/*
 * Drives a background sprite that stretches to fit the UI rect and changes tint depending on the
 * page shown. Start scales it once and subscribes to the top scene manager's page transitions.
 * Before any page shows, the color fades over one second: to the game color for PageGame, or to
 * the normal color for every other page. Any change in the rect's size rescales the sprite.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UAnimation;
using XUI;

public class Background : UIBehaviour
{
    [SerializeField]
    SpriteRenderer backgroundRenderer;

    [SerializeField]
    Color _gameColor;

    [SerializeField]
    Color _normalColor;

    /// <summary>
    /// This is the design size the sprite is laid out for. Scale is the actual rect size divided by
    /// this value, so a 540×960 rect gives 0.5 on both axes.
    /// </summary>
    public Vector2 referenceResolution = new Vector2(1080f, 1920f);

    protected override void Start()
    {
        base.Start();

        RecalculateScales();

        // monitor color
        UISceneManager.top.onPageTransition += delegate (SceneTransactionEventArgs eventArgs)
        {
            if (eventArgs.moment == PageTransactionMoment.BeforeShow)
            {
                if (eventArgs.toPage == "PageGame")
                {
                    AnimColor(_gameColor);
                }
                else
                {
                    AnimColor(_normalColor);
                }
            }
        };
    }

    void AnimColor(Color toColor)
    {
        // Any fade still running is stopped first, so two tweens never fight over the color. The
        // new fade starts from whatever color the previous one had reached, and it is skipped
        // entirely if that color already matches.
        Tween.RemoveAllAnimations(gameObject);
        var fromColor = backgroundRenderer.color;
        if (fromColor == toColor)
        {
            return;
        }

        Tween.Make(gameObject)
            .ValueTo(0, 1,
                (float t) =>
                {
                    backgroundRenderer.color = Color.Lerp(fromColor, toColor, t);
                })
            .Duration(1f)
            .Go();
    }

    void RecalculateScales()
    {
        // calculate size
        var size = (transform as RectTransform).rect.size;
        // The x and y scales are computed separately, so a rect with another aspect ratio
        // stretches the sprite unevenly. The z scale is fixed and does not depend on the rect.
        float scaleX = size.x / referenceResolution.x;
        float scaleY = size.y / referenceResolution.y;

        // scale it
        transform.localScale = new Vector3(scaleX, scaleY, 0.3f);
    }

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();

        RecalculateScales();
    }
}
