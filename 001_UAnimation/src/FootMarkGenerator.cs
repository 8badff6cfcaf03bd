/*
 * Lays pooled foot-mark transforms out along a path of positions under one parent object, each
 * rotated to face the direction of travel, and hands them back to the pool one at a time from the
 * front or all at once. Generate releases the previous set before it places new marks, so each
 * generator holds at most one trail at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class FootMarkGenerator
{
    private GameObject _go;
    private List<Transform> _foots = new List<Transform>();

    public FootMarkGenerator(GameObject go)
    {
        _go = go;
    }

    public void Generate(List<Vector2> positions)
    {
        ReleaseAll();
        // A path of 0 or 1 positions has no direction to face, so no marks are placed.
        if (positions.Count <= 1)
        {
            return;
        }

        for (var i = 0; i < positions.Count; i++)
        {
            var footMark = ResManager.RequestFootMark();
            footMark.transform.SetParent(_go.transform, false);
            footMark.transform.localScale = Vector3.one;
            footMark.transform.localPosition = positions[i];
            // Each mark faces the step that leaves it; the last mark has no next step, so it
            // reuses the step that arrives at it. For 3 positions, mark 2 uses positions 1→2.
            var fromIndex = i;
            if (i == positions.Count - 1)
            {
                fromIndex = i - 1;
            }
            var rotation = CalculateRotation(positions[fromIndex], positions[fromIndex + 1]);
            footMark.localEulerAngles = new Vector3(0, 0, rotation);
            _foots.Add(footMark);
        }
    }

    /// <summary>
    /// Snaps to the dominant axis: right gives -90, left 90, up 0 and down 180 degrees; equal |x|
    /// and |y| count as vertical.
    /// </summary>
    private float CalculateRotation(Vector2 fromPosition, Vector2 toPosition)
    {
        var dt = toPosition - fromPosition;
        if (Mathf.Abs(dt.x) > Mathf.Abs(dt.y))
        {
            if (dt.x > 0)
            {
                return -90;
            }
            return 90;
        }
        else
        {
            if (dt.y > 0)
            {
                return 0;
            }
            return 180;
        }
    }

    public void Pop()
    {
        // Removes the oldest mark, the one nearest the start of the path.
        if (_foots.Count == 0)
        {
            return;
        }
        ResManager.ReleaseFootMark(_foots[0]);
        _foots.RemoveAt(0);
    }

    public void ReleaseAll()
    {
        foreach (var foot in _foots)
        {
            ResManager.ReleaseFootMark(foot);
        }
        _foots.Clear();
    }
}
