using System;
using System.Collections.Generic;

namespace CynoVik.Action
{
    /// <summary>
    /// A serializable list (its values), to derive concrete list types from.
    /// </summary>
    [Serializable]
    public class BeautifulList<T>
    {
        public List<T> values = new List<T>();
    }
}
