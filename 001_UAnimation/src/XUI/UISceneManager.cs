using System.Collections.Generic;
using UnityEngine;

namespace XUI
{
    /// <summary>
    /// The live UIScenes; the last one awoken is on top.
    /// </summary>
    public static class UISceneManager
    {
        static List<UIScene> _scenes = new List<UIScene>();

        public static UIScene top
        {
            get { return _scenes.Count > 0 ? _scenes[_scenes.Count - 1] : null; }
        }

        internal static void Add(UIScene scene)
        {
            _scenes.Add(scene);
        }

        internal static void Remove(UIScene scene)
        {
            _scenes.Remove(scene);
        }

        /// <summary>
        /// The UIScene the component sits under.
        /// </summary>
        public static UIScene GetScene(this Component c)
        {
            return c.GetComponentInParent<UIScene>();
        }
    }
}
