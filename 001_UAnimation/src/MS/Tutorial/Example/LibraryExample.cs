using System.Collections;
using System.Collections.Generic;
using CynoVik;
using UAnimation;
using UnityEngine;
using UnityEngine.UI;
using XUI.Components;

namespace MS.Tutorial.Example
{
    /// <summary>
    /// What the library example's view can't do alone: hands data to a FastTableView, moves an object
    /// along WayPoints eased by a CustomEase curve, tints a tile of a TileImage and invokes an
    /// EnumableUnityEvents entry on a tap. Log is the target of the view's persisted calls.
    /// </summary>
    public class LibraryExample : MonoBehaviour
    {
        public enum ExampleEvent
        {
            Tapped,
        }

        public FastTableView tableView;
        public WayPoints wayPoints;
        public GameObject wayMover;
        public string easeCurveName;
        public TileImage tileImage;
        public Button buttonInvoke;
        public EnumableUnityEvents<ExampleEvent> events;

        void Start()
        {
            tableView.onRefreshItem += (index, data, item) => item.GetComponentInChildren<Text>().text = (string)data;
            var items = new List<string>();
            for (int i = 0; i < 20; i++)
            {
                items.Add("Item " + i);
            }
            tableView.data = items;

            Tween.Make(wayMover).WayMove(wayPoints).Duration(3).Ease(CustomEase.GetEaseFunc(easeCurveName))
                .Go(() => Debug.Log("WayMove done at " + wayMover.transform.localPosition));

            tileImage.OverrideTileColor(1, new Color(1, 0, 0));
            StartCoroutine(LogTileCount());

            events.EnsureEntry(ExampleEvent.Tapped).AddListener(() => Debug.Log("Tapped: runtime listener"));
            buttonInvoke.onClick.AddListener(() => events.InvokeEvent(ExampleEvent.Tapped));
        }

        IEnumerator LogTileCount()
        {
            yield return null;
            Debug.Log("TileImage: " + tileImage.tileCount + " tiles, tile 1 red");
        }

        public void Log(string message)
        {
            Debug.Log(message);
        }
    }
}
