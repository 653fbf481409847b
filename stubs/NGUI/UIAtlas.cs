// Stand-in for NGUI's UIAtlas: the sprite sheet that sprites take their images from (no image data here).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    public Texture texture;
}
