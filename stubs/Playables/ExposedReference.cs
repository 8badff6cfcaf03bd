// Stand-in for Unity's UnityEngine.ExposedReference<T> and IExposedPropertyTable (headless; see README).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A table of objects by name, that an asset's exposed references resolve against (a PlayableDirector).
    /// </summary>
    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(string id);
    }

    /// <summary>
    /// A reference from an asset to a scene object, by name in the resolving table.
    /// Views set: exposedName (the name in the director's exposedReferences).
    /// </summary>
    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public string exposedName;

        /// <summary>
        /// The table's object of that name (null when it has none).
        /// </summary>
        public T Resolve(IExposedPropertyTable resolver)
        {
            return resolver.GetReferenceValue(exposedName) as T;
        }
    }
}
