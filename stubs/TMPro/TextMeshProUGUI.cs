// Stand-in for the TextMesh Pro package's TMPro.TMP_Text and TextMeshProUGUI (headless; see README).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Base of the TextMesh Pro texts.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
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

    /// <summary>
    /// A TextMesh Pro text in the UI.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
