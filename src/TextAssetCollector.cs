using UnityEngine;

/// <summary>
/// Holds a set of text assets on one prefab, such as the Bsc data files.
/// </summary>
public class TextAssetCollector : MonoBehaviour
{
    public TextAsset[] textCollects = new TextAsset[0];
}
