// Stand-in for NGUI's UIBasicSprite: the shared part of sprites and textures (type, fill amount, invert).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
        Advanced,
    }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected float mFillAmount = 1f;
    [SerializeField] protected bool mInvert = false;

    public Type type
    {
        get { return mType; }
        set { mType = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    public bool invert
    {
        get { return mInvert; }
        set { mInvert = value; }
    }
}
