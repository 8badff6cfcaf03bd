// Stand-in for Unity's UnityEngine.Renderer and SpriteRenderer (headless; see README).
namespace UnityEngine
{
    /// <summary>
    /// Something drawn in the world. Nothing is drawn here; the screen listing reads it.
    /// </summary>
    public class Renderer : Component
    {
        public int sortingOrder;
        public Material sharedMaterial;
    }

    /// <summary>
    /// A world-space sprite. It catches no taps.
    /// </summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }
}
