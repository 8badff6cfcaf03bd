using System.Collections.Generic;
using UnityEngine;

namespace Unity.XAssets
{
	/// <summary>
	/// Instances of a prefab: Request reuses a released one (reactivated) or instantiates the
	/// prefab, and returns its T; Release deactivates it and keeps it.
	/// </summary>
	public class ComponentAssetsPool<T> where T : Component
	{
		string _assetPath;
		Stack<T> _released = new Stack<T>();

		public ComponentAssetsPool(string assetPath)
		{
			_assetPath = assetPath;
		}

		public T Request()
		{
			while (_released.Count > 0)
			{
				// Released instances may have been destroyed with their parent since.
				var obj = _released.Pop();
				if (obj)
				{
					obj.gameObject.SetActive(true);
					return obj;
				}
			}
			return Object.Instantiate(XAssets.Load<GameObject>(_assetPath)).GetComponent<T>();
		}

		public void Release(T obj)
		{
			obj.gameObject.SetActive(false);
			_released.Push(obj);
		}
	}
}
