/*
 * Tracks a dirty flag per dot-separated id, where a node counts as dirty if it is marked itself or
 * if any direct child is dirty, so marking "a.b.c" also lights "a.b" and "a". MarkDirty and Clean
 * change a node's own flag and walk up through the parents only when a node's overall state flips,
 * adjusting each parent's child count and firing that id's listeners. Listeners are stored as one
 * combined delegate per id.
 */
using System;
using MS.ULog;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace XRedDot
{
	public class RedSystem
	{
		private static ULogSystem.Logger logger
		{
			get
			{
				return ULogSystem.GetLogger(typeof(RedSystem));
			}
		}

		static Dictionary<string, Node> _dirtyNodes = new Dictionary<string, Node>();

		static Dictionary<string, UnityAction<bool>> _callbacks = new Dictionary<string, UnityAction<bool>>();

		static Dictionary<string, Path> _idToPath = new Dictionary<string, Path>();

		static Path GetPath(string id)
		{
			if(_idToPath.ContainsKey(id))
			{
				return _idToPath[id];
			}

			var path = new Path(id);

			_idToPath.Add(id, path);

			return path;
		}

		public static bool IsDirty(string id)
		{
			if (_dirtyNodes.ContainsKey(id) && _dirtyNodes[id].isDirty)
			{
				return true;
			}

			return false;
		}

		static Node EnsureNode(string id)
		{
			if(!_dirtyNodes.ContainsKey(id))
			{
				_dirtyNodes.Add(id, new Node());
			}

			return _dirtyNodes[id];
		}

		public static void MarkDirty(string id)
		{
			if(logger.isLogEnable)
				logger.LogFormat("MarkDirty {0}", id);

			var currNode = EnsureNode(id);

			// Already self-marked: the node's state and its parents' counts are already correct.
			if (currNode.selfDirty)
			{
				// current is dirty already

				return;
			}

			var prevDirty = currNode.isDirty;

			currNode.selfDirty = true;

			// If its children had already made the node dirty, the parent already counts it, so
			// nothing propagates.
			if(!prevDirty)
			{
				InvokeCallback(id, true);

				MarkParentDirty(id);
			}
		}

		static void MarkParentDirty(string id)
		{
			var path = GetPath(id);

			var pid = path.parentId;

			if(pid != null)
			{
				var currNode = EnsureNode(pid);

				var prevDirty = currNode.isDirty;

				// The count rises only when a child turns dirty, so it equals the number of dirty
				// direct children; for example, MarkDirty("a.b.c") raises "a.b" to 1, then "a" to
				// 1, and stops because "a" has no parent.
				currNode.childDirtyCount++;

				if(!prevDirty)
				{
					InvokeCallback(pid, true);

					MarkParentDirty(pid);
				}
			}
		}

		public static void Clean(string id)
		{
			if(logger.isLogEnable)
				logger.LogFormat("Clean {0}", id);

			var currNode = EnsureNode(id);

			var prevDirty = currNode.isDirty;

			currNode.selfDirty = false;

			// A node still held dirty by its children neither notifies its listeners nor touches
			// its parent.
			if (prevDirty && !currNode.isDirty)
			{
				InvokeCallback(id, false);

				CleanParent(id);
			}
		}

		static void CleanParent(string id)
		{
			var path = GetPath(id);

			var pid = path.parentId;

			if(pid != null)
			{
				var currNode = EnsureNode(pid);

				currNode.childDirtyCount--;

				if (!currNode.isDirty)
				{
					InvokeCallback(pid, false);

					CleanParent(pid);
				}
			}
		}

		static void InvokeCallback(string id, bool dirty)
		{
			if(logger.isLogEnable)
				logger.LogFormat("Dirty Changed {0},{1}", id, dirty);

			if(_callbacks.ContainsKey(id))
			{
				// Removing the last listener leaves a null entry, hence the null check.
				_callbacks[id]?.Invoke(dirty);
			}
		}

		public static void AddDirtyStateListener(string id, UnityAction<bool> lis)
		{
			UnityAction<bool> old = null;

			if(_callbacks.TryGetValue(id, out old))
			{
				old = (UnityAction<bool>)Delegate.Combine(old, lis);
				_callbacks[id] = old;
			}
			else
			{
				_callbacks.Add(id, lis);
			}
		}

		public static void RemoveDirtyStateListener(string id, UnityAction<bool> lis)
		{
			UnityAction<bool> old = null;

			if(_callbacks.TryGetValue(id, out old))
			{
				old = (UnityAction<bool>)Delegate.Remove(old, lis);
				_callbacks[id] = old;
			}
			else
			{
				Debug.LogWarningFormat("remove listener failed with id {0}", id);
			}
		}
	}

	public class Path
	{
		string _parentId;

		public Path(string id)
		{
			// The parent is everything before the last dot: "a.b.c" gives "a.b", and an id with no
			// dot has no parent.
			var index = id.LastIndexOf('.');

			if(index >= 0)
			{
				_parentId = id.Substring(0, index);
			}
		}

		public string parentId
		{
			get
			{
				return _parentId;
			}
		}
	}

	public class Node
	{
		public bool selfDirty;

		public int childDirtyCount;

		public bool isDirty
		{
			get
			{
				return selfDirty || childDirtyCount > 0;
			}
		}
	}
}
