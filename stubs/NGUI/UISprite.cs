// Stand-in for NGUI's UISprite: a widget showing a named sprite of an atlas; nothing is drawn.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [SerializeField] protected UIAtlas mAtlas;
    [SerializeField] protected string mSpriteName;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public Texture mainTexture
    {
        get { return mAtlas != null ? mAtlas.texture : null; }
    }
}
