using UnityEngine;

/// <summary>
/// The shaders the game swaps in: quality variants, ghost and dye shaders.
/// </summary>
public static class ShaderSettings
{
    public static Shader ghostShader
    {
        get { throw new System.NotImplementedException(); }
    }

    public static Shader dyeWithShadow
    {
        get { throw new System.NotImplementedException(); }
    }

    public static bool ContainsUVChangingAlphaBlended(Material material)
    {
        throw new System.NotImplementedException();
    }

    public static Shader GetCurrentQualityShader(Shader shader)
    {
        throw new System.NotImplementedException();
    }

    public static Shader GetLowQualityShader(Shader shader)
    {
        throw new System.NotImplementedException();
    }
}
