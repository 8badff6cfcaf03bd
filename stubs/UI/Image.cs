// Stand-in for Unity's UnityEngine.UI.Image, RawImage and Text (headless; see README).
namespace UnityEngine.UI
{
    /// <summary>
    /// Shows a sprite, filled to fillAmount.
    /// </summary>
    public class Image : MaskableGraphic
    {
        [SerializeField]
        Sprite _sprite;

        [SerializeField]
        float _fillAmount = 1f;

        public Sprite sprite
        {
            get => _sprite;
            set
            {
                _sprite = value;
                SetVerticesDirty();
            }
        }

        public float fillAmount
        {
            get => _fillAmount;
            set
            {
                _fillAmount = Mathf.Clamp01(value);
                SetVerticesDirty();
            }
        }
    }

    /// <summary>
    /// Shows a texture's uvRect.
    /// </summary>
    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        Rect _uvRect = new Rect(0f, 0f, 1f, 1f);

        public Rect uvRect
        {
            get => _uvRect;
            set
            {
                _uvRect = value;
                SetVerticesDirty();
            }
        }
    }

    /// <summary>
    /// Shows a text.
    /// </summary>
    public class Text : MaskableGraphic
    {
        [SerializeField]
        string _text = "";

        public virtual string text
        {
            get => _text;
            set
            {
                _text = value;
                SetVerticesDirty();
            }
        }
    }
}
