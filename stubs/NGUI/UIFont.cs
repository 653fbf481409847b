// Stand-in for NGUI's UIFont: a bitmap font; only its default size is kept (no glyph data).
using UnityEngine;

public class UIFont : MonoBehaviour
{
    public int defaultSize = 16;
}
