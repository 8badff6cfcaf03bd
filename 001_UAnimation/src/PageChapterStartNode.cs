/*
 * Declares an empty MonoBehaviour component with no members of its own.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class PageChapterStartNode : MonoBehaviour
{
}
