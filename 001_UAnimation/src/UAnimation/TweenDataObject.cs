/*
 * An asset that holds one serialized tween definition, created from the asset menu.
 */
using UnityEngine;

namespace UAnimation {
    [CreateAssetMenu(menuName = "TweenData")]
    public class TweenDataObject : ScriptableObject {
        public TweenSerialized tweenData = new TweenSerialized();
    }
}
