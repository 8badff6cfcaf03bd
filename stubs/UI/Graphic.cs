// Stand-in for Unity's UnityEngine.UI.Graphic, MaskableGraphic, VertexHelper and UnityEngine.UIVertex (headless; see README).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector4 uv0;
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Vertices and triangles of a graphic's mesh.
    /// </summary>
    public class VertexHelper
    {
        readonly List<UIVertex> _verts = new List<UIVertex>();
        readonly List<int> _indices = new List<int>();

        public int currentVertCount => _verts.Count;

        public void Clear()
        {
            _verts.Clear();
            _indices.Clear();
        }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) => _verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 });

        public void AddTriangle(int idx0, int idx1, int idx2) => _indices.AddRange(new[] { idx0, idx1, idx2 });

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = currentVertCount;
            _verts.AddRange(verts);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
    }

    /// <summary>
    /// A UI element drawn under a Canvas. Its mesh is rebuilt through OnPopulateMesh once a frame ends
    /// (and before the screen listing) after SetVerticesDirty, while it is active.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        static readonly List<Graphic> _dirty = new List<Graphic>();

        [SerializeField]
        Color _color = Color.white;

        public bool raycastTarget = true;

        public virtual Color color
        {
            get => _color;
            set
            {
                _color = value;
                SetVerticesDirty();
            }
        }

        public RectTransform rectTransform => transform as RectTransform;

        public Canvas canvas => GetComponentInParent<Canvas>();

        public virtual Texture mainTexture => null;

        public virtual void SetVerticesDirty()
        {
            if (!IsActive() || _dirty.Contains(this))
            {
                return;
            }
            if (_dirty.Count == 0)
            {
                Engine.frameEnded += Rebuild;
            }
            _dirty.Add(this);
        }

        /// <summary>
        /// Rebuilds the meshes of the dirty graphics still active.
        /// </summary>
        internal static void Rebuild()
        {
            Engine.frameEnded -= Rebuild;
            var dirty = _dirty.ToArray();
            _dirty.Clear();
            foreach (var g in dirty)
            {
                if (g && g.IsActive())
                {
                    g.OnPopulateMesh(new VertexHelper());
                }
            }
        }

        /// <summary>
        /// Fills the mesh: by default a quad over the rect in the graphic's color.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = rectTransform.rect;
            vh.AddUIVertexQuad(new[]
            {
                new UIVertex { position = new Vector2(r.xMin, r.yMin), color = color },
                new UIVertex { position = new Vector2(r.xMin, r.yMax), color = color },
                new UIVertex { position = new Vector2(r.xMax, r.yMax), color = color },
                new UIVertex { position = new Vector2(r.xMax, r.yMin), color = color }
            });
        }

        /// <summary>
        /// Whether a raycast at the point hits: every ICanvasRaycastFilter on this object and its parents
        /// (CanvasGroups included) must accept it.
        /// </summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var c in t.GetComponents<Component>())
                {
                    if (c is ICanvasRaycastFilter f && (!(c is Behaviour b) || b.enabled) && !f.IsRaycastLocationValid(sp, eventCamera))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetVerticesDirty();
        }
    }

    /// <summary>
    /// A graphic that a mask may clip (no masks here).
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
