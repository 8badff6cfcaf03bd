/*
 * Shows the named Water-folder PNG, loaded through XAssets, on this SpriteRenderer.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    public void SetEncodingName(string name)
    {
        var sprite = Unity.XAssets.XAssets.Load<Sprite>("Assets/Game/Arts/Images/Water/" + name + ".png");
        GetComponent<SpriteRenderer>().sprite = sprite;
    }
}
