// Stand-in engine host (not Unity API): the screen listing and screen positions (headless; see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>
        /// Calls visit on every active-in-hierarchy scene object, depth first from the roots, with its depth.
        /// </summary>
        internal static void Visit(Action<GameObject, int> visit)
        {
            foreach (var root in new List<GameObject>(roots))
            {
                Visit(root.transform, 0, visit);
            }
        }

        static void Visit(Transform t, int depth, Action<GameObject, int> visit)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            visit(t.gameObject, depth);
            for (int i = 0; i < t.childCount; i++)
            {
                Visit(t.GetChild(i), depth + 1, visit);
            }
        }

        /// <summary>
        /// The screen point of a UI object's rect centre (through its root canvas' camera), or else of a
        /// world sprite's position (through the main camera); null for anything else.
        /// </summary>
        static Vector2? CenterOf(GameObject go)
        {
            var rt = go.transform as RectTransform;
            if (rt && (go.GetComponent<Graphic>() || !go.GetComponent<SpriteRenderer>()))
            {
                var canvas = go.GetComponentInParent<Canvas>();
                var cam = canvas ? canvas.rootCanvas.worldCamera : Camera.main;
                return RectTransformUtility.WorldToScreenPoint(cam, rt.localToWorldMatrix.MultiplyPoint3x4(rt.rect.center));
            }
            if (go.GetComponent<SpriteRenderer>())
            {
                return RectTransformUtility.WorldToScreenPoint(Camera.main, go.transform.position);
            }
            return null;
        }

        /// <summary>
        /// Centre on screen of an active UI object's rect or world sprite; null if it is not on the screen.
        /// </summary>
        public static Vector2? ScreenCenterOf(GameObject go)
        {
            var p = go && go.activeInHierarchy ? CenterOf(go) : null;
            if (p is Vector2 v && v.x >= 0 && v.y >= 0 && v.x <= Screen.width && v.y <= Screen.height)
            {
                return v;
            }
            return null;
        }

        /// <summary>
        /// The `screen` listing: one line per active object that shows something or holds something shown,
        /// indented two spaces a level: name, then "text", sprite name, fill=F (when below 1), #RRGGBBAA
        /// (when not white), anim=STATE with the animator's controller, and @(x,y), the screen point of its centre.
        /// </summary>
        public static string DescribeScreen()
        {
            Graphic.Rebuild();
            var sb = new StringBuilder();
            foreach (var root in new List<GameObject>(roots))
            {
                Describe(root.transform, 0, sb);
            }
            return sb.ToString();
        }

        static bool Describe(Transform t, int depth, StringBuilder sb)
        {
            var go = t.gameObject;
            if (!go.activeSelf)
            {
                return false;
            }
            int mark = sb.Length;
            var shown = Shows(go);
            sb.Append(' ', depth * 2).Append(go.name).Append(shown).Append('\n');
            bool any = shown != null;
            for (int i = 0; i < t.childCount; i++)
            {
                any |= Describe(t.GetChild(i), depth + 1, sb);
            }
            if (!any)
            {
                sb.Length = mark;
            }
            return any;
        }

        static string Shows(GameObject go)
        {
            var sb = new StringBuilder();
            bool shows = false;
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is Graphic g && g.enabled)
                {
                    shows = true;
                    var text = c is Text x ? x.text : c is TMP_Text tmp ? tmp.text : null;
                    if (text != null)
                    {
                        sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
                    }
                    if (c is Image image)
                    {
                        AppendName(sb, image.sprite);
                        if (image.fillAmount < 1f)
                        {
                            sb.Append(" fill=").Append(image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
                        }
                    }
                    AppendColor(sb, g.color);
                }
                else if (c is SpriteRenderer r)
                {
                    shows = true;
                    AppendName(sb, r.sprite);
                    AppendColor(sb, r.color);
                }
                else if (c is Animator a && a.enabled && a.state != null)
                {
                    sb.Append(" anim=").Append(a.state);
                    AppendName(sb, a.runtimeAnimatorController);
                }
            }
            if (!shows)
            {
                return null;
            }
            if (CenterOf(go) is Vector2 p)
            {
                sb.Append(" @(").Append(Mathf.RoundToInt(p.x)).Append(',').Append(Mathf.RoundToInt(p.y)).Append(')');
            }
            return sb.ToString();
        }

        static void AppendName(StringBuilder sb, Object asset)
        {
            if (asset)
            {
                const string images = "Assets/Game/Arts/Images/";
                sb.Append(' ').Append(asset.name.StartsWith(images) ? asset.name.Substring(images.Length) : asset.name);
            }
        }

        static void AppendColor(StringBuilder sb, Color c)
        {
            int r = Byte(c.r), g = Byte(c.g), b = Byte(c.b), a = Byte(c.a);
            if ((r & g & b & a) != 255)
            {
                sb.AppendFormat(" #{0:X2}{1:X2}{2:X2}{3:X2}", r, g, b, a);
            }
        }

        static int Byte(float v) => Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
    }
}
