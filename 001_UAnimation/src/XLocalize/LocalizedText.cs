/*
 * Shows the localized value of a serialized key on the object's TextMeshProUGUI, or else its Text.
 * Setting key looks the value up through Localize and writes it to whichever component was found,
 * and Start applies the serialized key once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace XLocalize
{
    public class LocalizedText : MonoBehaviour
    {
        [SerializeField]
        string _key;
        bool _initialized = false;
        Text _text;
        TextMeshProUGUI _textPro;
        public string text
        {
            get
            {
                InitializeIfNot();
                if (_textPro)
                {
                    return _textPro.text;
                }
                else if (_text)
                {
                    return _text.text;
                }
                return null;
            }
            private set
            {
                InitializeIfNot();
                if (_textPro)
                {
                    _textPro.text = value;
                }
                else if (_text)
                {
                    _text.text = value;
                }
            }
        }
        public string key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
                var v = Localize.GetValue(value);
                // A key with no value leaves the shown text as it was.
                if (v != null)
                {
                    text = v;
                }
            }
        }
        void Start()
        {
            if (InitializeIfNot())
            {
                ResetText();
            }
        }
        /// <summary>
        /// Returns true only on the first call, so Start applies _key only when no earlier text or
        /// key access has already initialized the component.
        /// </summary>
        private bool InitializeIfNot()
        {
            if (_initialized)
            {
                return false;
            }
            _initialized = true;
            // TextMeshProUGUI wins; with neither component, text reads null and writes are
            // dropped.
            _textPro = GetComponent<TextMeshProUGUI>();
            if (!_textPro)
            {
                _text = GetComponent<Text>();
            }
            return true;
        }
        /// <summary>
        /// Runs the key setter again with the stored key, looking its value up anew.
        /// </summary>
        public void ResetText()
        {
            key = _key;
        }
    }
}
