using UnityEngine;

namespace XUI
{
    /// <summary>
    /// The UIScenes: the last one awoken is on top.
    /// </summary>
    public static class UISceneManager
    {
        public static UIScene top { get; internal set; }

        /// <summary>
        /// The UIScene the component sits under.
        /// </summary>
        public static UIScene GetScene(this Component c)
        {
            return c.GetComponentInParent<UIScene>();
        }
    }
}
