/*
 * Keeps a badge object's active state equal to the dirty state of one RedSystem id: it is read
 * once on enable, then updated by change callbacks until the view is disabled.
 */
using UnityEngine;
using UnityEngine.Events;

namespace XRedDot
{
	public class RedDotView : MonoBehaviour
	{
		[SerializeField]
		string _identifier;

		[SerializeField]
		GameObject _targetNode;

		void OnEnable()
		{
			if(!_targetNode)
			{
				return;
			}

			if(string.IsNullOrEmpty(_identifier))
			{
				// With no id, the badge is simply hidden.
				_targetNode.SetActive(false);
			}
			else
			{
				var dirty = RedSystem.IsDirty(_identifier);

				_targetNode.SetActive(dirty);
			}

			RedSystem.AddDirtyStateListener(_identifier, OnDirtyStateChanged);
		}

		void OnDirtyStateChanged(bool dirty)
		{
			if(_targetNode)
			{
				_targetNode.SetActive(dirty);
			}
		}

		void OnDisable()
		{
			RedSystem.RemoveDirtyStateListener(_identifier, OnDirtyStateChanged);
		}
	}
}
