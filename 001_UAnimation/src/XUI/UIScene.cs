using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace XUI
{
    /// <summary>
    /// A stack of pages under this object. A page is instantiated from its prefab on first use, named
    /// after it, and kept for reuse; a page taken out is deactivated. Transitions asked while one runs
    /// run after it, in order.
    /// Views set: _canvas (the UI canvas), _pagePrefabs (page prefabs, found by their root's name),
    /// _firstPage (opened on Start); pages are created as children of this object, which should be a
    /// full-screen RectTransform.
    /// </summary>
    public class UIScene : MonoBehaviour
    {
        [SerializeField] private Canvas _canvas;
        [SerializeField] private List<GameObject> _pagePrefabs = new List<GameObject>();
        [SerializeField] private string _firstPage;

        private List<GameObject> _stack = new List<GameObject>();
        private Dictionary<string, GameObject> _pages = new Dictionary<string, GameObject>();
        private Queue<Action> _transactions = new Queue<Action>();
        private bool _running;
        private GameObject _focused;

        public event UnityAction<SceneTransactionEventArgs> onPageTransition;

        public Canvas canvas
        {
            get { return _canvas; }
        }

        void Awake()
        {
            UISceneManager.top = this;
        }

        void Start()
        {
            ToPageAsync(new PageTransactionOptions { toPageName = _firstPage });
        }

        /// <summary>
        /// The page in the stack with that name, or null.
        /// </summary>
        public GameObject GetPage(string pageName)
        {
            return _stack.Find(page => page.name == pageName);
        }

        /// <summary>
        /// Shows the page on top: PreEnter handlers, onPageTransition (BeforeShow), activation,
        /// focus, then PostEnter handlers.
        /// </summary>
        public void ToPageAsync(PageTransactionOptions options)
        {
            Run(() =>
            {
                var pageName = options.toPageName;
                GameObject page;
                if (!_pages.TryGetValue(pageName, out page))
                {
                    page = Instantiate(_pagePrefabs.Find(prefab => prefab.name == pageName), transform, false);
                    page.name = pageName;
                    page.SetActive(false);
                    _pages.Add(pageName, page);
                }

                var ctx = new PageTranscationContext { userData = options.userData };
                Send<IPagePreEnterHandler>(page, h => h.OnPagePreEnter(ctx));
                onPageTransition?.Invoke(new SceneTransactionEventArgs { moment = PageTransactionMoment.BeforeShow, toPage = pageName });

                bool wasShown = _stack.Remove(page);
                _stack.Add(page);
                page.transform.SetAsLastSibling();
                page.SetActive(true);
                if (!wasShown)
                {
                    Send<IUIVisibleHandler>(page, h => h.OnVisibleChangedInHierarchy(true));
                }
                UpdateFocus();
                Send<IPagePostEnterHandler>(page, h => h.OnPagePostEnter(ctx));
            });
        }

        /// <summary>
        /// Takes the page out wherever it stands in the stack; a page uncovered by it is shown again
        /// (onPageTransition, BeforeShow) without being entered again.
        /// </summary>
        public void RemovePageAsync(string pageName)
        {
            Run(() =>
            {
                var page = GetPage(pageName);
                if (page)
                {
                    TakeOut(page);
                }
            });
        }

        /// <summary>
        /// Takes the top page out; the page under it is shown (onPageTransition, BeforeShow) and entered again.
        /// </summary>
        public void BackAsync()
        {
            Run(() =>
            {
                TakeOut(_stack[_stack.Count - 1]);
                Reenter();
            });
        }

        /// <summary>
        /// Takes out the pages above the named one, which is shown (onPageTransition, BeforeShow) and entered again.
        /// </summary>
        public void BackUntilAsync(string pageName)
        {
            Run(() =>
            {
                int index = _stack.IndexOf(GetPage(pageName)) + 1;
                TakeOut(_stack.GetRange(index, _stack.Count - index).ToArray());
                Reenter();
            });
        }

        /// <summary>
        /// Going back enters the page now on top again: its PostEnter handlers run with no userData.
        /// </summary>
        private void Reenter()
        {
            var ctx = new PageTranscationContext();
            Send<IPagePostEnterHandler>(_stack[_stack.Count - 1], h => h.OnPagePostEnter(ctx));
        }

        private void TakeOut(params GameObject[] pages)
        {
            var top = _stack[_stack.Count - 1];
            foreach (var page in pages)
            {
                _stack.Remove(page);
            }
            if (_stack.Count > 0 && _stack[_stack.Count - 1] != top)
            {
                onPageTransition?.Invoke(new SceneTransactionEventArgs { moment = PageTransactionMoment.BeforeShow, toPage = _stack[_stack.Count - 1].name });
            }
            UpdateFocus();
            foreach (var page in pages)
            {
                Send<IUIVisibleHandler>(page, h => h.OnVisibleChangedInHierarchy(false));
                page.SetActive(false);
            }
        }

        private void UpdateFocus()
        {
            var top = _stack.Count > 0 ? _stack[_stack.Count - 1] : null;
            if (top == _focused)
            {
                return;
            }
            var old = _focused;
            _focused = top;
            if (old)
            {
                Send<IUIFocusHandler>(old, h => h.OnUIFocusChanged(false));
            }
            if (top)
            {
                Send<IUIFocusHandler>(top, h => h.OnUIFocusChanged(true));
            }
        }

        private static void Send<T>(GameObject page, Action<T> action)
        {
            foreach (var handler in page.GetComponents<T>())
            {
                action(handler);
            }
        }

        /// <summary>
        /// Runs the transition now, or after the one running.
        /// </summary>
        private void Run(Action transaction)
        {
            _transactions.Enqueue(transaction);
            if (_running)
            {
                return;
            }
            _running = true;
            while (_transactions.Count > 0)
            {
                _transactions.Dequeue()();
            }
            _running = false;
        }
    }
}
