/*
 * Draws a UI graphic that repeats a sprite horizontally across its rect, with optional per-tile
 * color overrides. Setting interval or changing an override marks the vertices dirty, so Unity
 * calls OnPopulateMesh again. That method counts how many whole tiles fit, emits each tile's
 * sprite mesh through FillOneSprite, and records the count in tileCount. Without a sprite it draws
 * a single quad covering the rect in the graphic's color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TileImage : MaskableGraphic
{
    [SerializeField]
    private Sprite _sprite;

    [SerializeField]
    private Vector2 _interval = new Vector2(0, 0);

    public Vector2 interval
    {
        set
        {
            _interval = value;
            SetVerticesDirty();
        }
    }
    /// <summary>
    /// Keyed by tile index. An override for an index at or beyond tileCount is kept but never
    /// drawn.
    /// </summary>
    Dictionary<int, Color> _overrideTileColors = new Dictionary<int, Color>();

    public override Texture mainTexture
    {
        get
        {
            if (_sprite)
            {
                return _sprite.texture;
            }
            return null;
        }
    }

    /// <summary>
    /// This value is set only by a mesh rebuild that has a sprite. It reads 0 before the first
    /// rebuild and keeps its last value while the sprite is null.
    /// </summary>
    private int _tileCount;

    public int tileCount
    {
        get
        {
            return _tileCount;
        }
    }

    /// <summary>
    /// Adds an override or replaces an existing one for the same index.
    /// </summary>
    public void OverrideTileColor(int tileIndex, Color color)
    {
        if (_overrideTileColors.ContainsKey(tileIndex))
        {
            _overrideTileColors[tileIndex] = color;
        }
        else
        {
            _overrideTileColors.Add(tileIndex, color);
        }
        SetVerticesDirty();
    }

    public void ClearTileColor(int tileIndex)
    {
        _overrideTileColors.Remove(tileIndex);
        SetVerticesDirty();
    }

    public void ClearTileColor()
    {
        _overrideTileColors.Clear();
        SetVerticesDirty();
    }

    /// <summary>
    /// Appends the sprite's own vertices shifted by offset, then its triangles with indices raised
    /// by verticesOffset so they point at the vertices just added. Returns the running vertex count
    /// for the next tile. With a 4-vertex sprite, the second tile's triangles start at index 4.
    /// </summary>
    int FillOneSprite(VertexHelper vh, Vector2 offset, int verticesOffset, ref Color color)
    {
        var sprVertices = _sprite.vertices;
        var sprUv = _sprite.uv;
        for (int i = 0; i < sprVertices.Length; ++i)
        {
            vh.AddVert(sprVertices[i] + offset, color, sprUv[i]);
        }
        ushort[] sprTriangles = _sprite.triangles;
        for (int i = 0; i < sprTriangles.Length / 3; ++i)
        {
            vh.AddTriangle(verticesOffset + sprTriangles[i * 3 + 0], verticesOffset + sprTriangles[i * 3 + 1], verticesOffset + sprTriangles[i * 3 + 2]);
        }
        return verticesOffset + sprVertices.Length;
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        if (_sprite != null)
        {
            float width = rectTransform.rect.size.x;
            float itemWidth = _sprite.rect.width;

            // N tiles fit when N·item + (N−1)·gap ≤ width, which rearranges to this floor. For
            // example, width 1000, item 200 and gap 40 give 1040 / 240 = 4.33, so 4 tiles.
            _tileCount = Mathf.FloorToInt((width + _interval.x) / (itemWidth + _interval.x));

            // Positions are measured from the rect's horizontal centre. The first tile is placed
            // half a tile width inside the left edge, and each later tile is placed itemWidth plus
            // interval.x further right.
            Vector2 offset = new Vector2(-width / 2 + itemWidth / 2, 0);
            int verticesOffset = 0;
            for (int i = 0; i < _tileCount; ++i)
            {
                // An override replaces the graphic's color for that one tile only.
                var c = color;
                if (_overrideTileColors.ContainsKey(i))
                {
                    c = _overrideTileColors[i];
                }
                verticesOffset = FillOneSprite(vh, offset, verticesOffset, ref c);

                offset += new Vector2(itemWidth + _interval.x, 0);
            }
        }
        else
        {
            var pivot = rectTransform.pivot;

            var rect = rectTransform.rect;
            var size = rect.size;

            // The lower-left corner comes from the pivot. A 100×50 rect with pivot (0.5, 0.5)
            // gives (−50, −25). All UVs are zero.
            var leftbottom = -size * pivot;

            vh.AddUIVertexQuad(new[]{
                new UIVertex()
                {
                    position = leftbottom,
                    uv0 = Vector2.zero,
                    color = color
                },
                new UIVertex()
                {
                    position = leftbottom + Vector2.right * size.x,
                    uv0 = Vector2.zero,
                    color = color
                },
                new UIVertex()
                {
                    position = leftbottom + size,
                    uv0 = Vector2.zero,
                    color = color
                },
                new UIVertex()
                {
                    position = leftbottom + Vector2.up * size.y,
                    uv0 = Vector2.zero,
                    color = color
                }
            });
        }
    }
}
