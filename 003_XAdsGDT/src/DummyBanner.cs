/*
 * Banner with no native view: Load reports success at once, and every other call does nothing.
 */
using UnityEngine.Events;

namespace XAds.GDT
{
    public class DummyBanner : IGDTBanner
    {
        public void Destroy() { }

        public void Hide() { }

        public void Load(UnityAction<string> callback)
        {
            callback(null);
        }

        public void SetPosition(int x, int y) { }

        public void Show(){ }
    }
}
