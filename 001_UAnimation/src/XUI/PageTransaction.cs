namespace XUI
{
    /// <summary>
    /// When UIScene.onPageTransition is raised.
    /// </summary>
    public enum PageTransactionMoment
    {
        /// <summary>
        /// The page is ready and about to be shown on top.
        /// </summary>
        BeforeShow,
    }

    /// <summary>
    /// What UIScene.ToPageAsync opens: the page's name (its prefab's name) and the data handed to it.
    /// </summary>
    public class PageTransactionOptions
    {
        public string toPageName;
        public object userData;
    }

    /// <summary>
    /// Handed to the page's enter handlers.
    /// </summary>
    public class PageTranscationContext
    {
        public object userData { get; internal set; }
    }

    /// <summary>
    /// Raised by UIScene.onPageTransition.
    /// </summary>
    public class SceneTransactionEventArgs
    {
        public PageTransactionMoment moment { get; internal set; }
        public string toPage { get; internal set; }
    }

    /// <summary>
    /// On a page's root: called with the enter data before the page is activated.
    /// </summary>
    public interface IPagePreEnterHandler
    {
        void OnPagePreEnter(PageTranscationContext ctx);
    }

    /// <summary>
    /// On a page's root: called with the enter data once the page is shown on top.
    /// </summary>
    public interface IPagePostEnterHandler
    {
        void OnPagePostEnter(PageTranscationContext ctx);
    }

    /// <summary>
    /// On a page's root: only the top page has focus; told on each change.
    /// </summary>
    public interface IUIFocusHandler
    {
        void OnUIFocusChanged(bool focused);
    }

    /// <summary>
    /// On a page's root: told when the page is shown (true) or taken out (false).
    /// </summary>
    public interface IUIVisibleHandler
    {
        void OnVisibleChangedInHierarchy(bool visible);
    }
}
