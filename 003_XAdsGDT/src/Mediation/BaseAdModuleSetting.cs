using UnityEngine;

namespace XAds.Mediation
{
    /// <summary>
    /// An ad module's settings asset, loaded once through Resources by the type's name.
    /// </summary>
    public abstract class BaseAdModuleSetting<T> : ScriptableObject where T : BaseAdModuleSetting<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Resources.Load<T>(typeof(T).Name);
                }
                return _instance;
            }
        }
    }
}
