/*
 * A MonoBehaviour that updates each registered tween once per frame and forwards OnDisable to
 * every tween. When it is destroyed, it destroys all of its tweens and clears the list.
 */
using System.Collections.Generic;
using UnityEngine;
namespace UAnimation
{
	/// <summary>
	/// Tween Runner.
	/// </summary>
	public class TweenRunner : MonoBehaviour
	{
		void Awake()
		{
			hideFlags = HideFlags.DontSave;
		}

		List<Tween> _tweens = new List<Tween>();

		public void Add(Tween tween)
		{
			_tweens.Add(tween);
		}

		public void Remove(Tween tween)
		{
			_tweens.Remove(tween);
		}

		public int tweenCount
		{
			get { return _tweens.Count; }
		}

		public Tween[] tweens
		{
			get { return _tweens.ToArray(); }
		}

		public Tween first
		{
			get
			{
				if (_tweens.Count == 0)
					return null;
				return _tweens[0];
			}
		}

		void OnDisable()
		{
			foreach (var tween in tweens)
			{
				tween.OnDisable();
			}
		}

		void OnDestroy()
		{
			foreach (var tween in tweens)
			{
				tween.Destroy();
			}
			Clear();
		}

		public void Clear()
		{
			_tweens.Clear();
		}

		List<Tween> _tempList = new List<Tween>();
		void Update()
		{
			if (_tweens.Count == 0)
				return;

			// Iterating a copy lets tweens add or remove themselves from the runner during Update
			// without breaking the loop; the reverse order runs the newest tween first.
			_tempList.AddRange(_tweens);

			for (int i = _tempList.Count - 1; i >= 0; --i)
			{
				_tempList[i].Update();
			}

			_tempList.Clear();
		}
	}
}
