// Stand-in for NGUI's UITexture: a widget showing a whole texture; nothing is drawn.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] protected Texture mTexture;
    [SerializeField] protected Material mMaterial;
    [SerializeField] protected Shader mShader;

    // Keeps the width/height ratio of the texture when the size is set by MakePixelPerfect.
    public bool fixedAspect = false;

    public Texture mainTexture
    {
        get { return mTexture != null ? mTexture : (mMaterial != null ? mMaterial.mainTexture : null); }
        set { mTexture = value; }
    }

    public Material material
    {
        get { return mMaterial; }
        set { mMaterial = value; }
    }

    public Shader shader
    {
        get { return mShader != null ? mShader : (mMaterial != null ? mMaterial.shader : null); }
        set { mShader = value; }
    }

    // Sizes the widget to its texture's pixel size.
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Texture tex = mainTexture;
        if (tex == null)
        {
            return;
        }
        int w = tex.width;
        int h = tex.height;
        if (fixedAspect && h > 0)
        {
            width = Mathf.RoundToInt(height * (float)w / h);
            return;
        }
        width = w;
        height = h;
    }
}
