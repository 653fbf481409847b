using UnityEngine;

/// <summary>
/// The shaders the game swaps in: quality variants, ghost and dye shaders.
/// </summary>
public static class ShaderSettings
{
    /// <summary>
    /// The name suffix of a shader's low quality variant.
    /// </summary>
    const string LowQualitySuffix = "_Low";

    public static Shader ghostShader
    {
        get { return Shader.Find("Custom/Ghost"); }
    }

    public static Shader dyeWithShadow
    {
        get { return Shader.Find("Custom/DyeWithShadow"); }
    }

    /// <summary>
    /// Whether the material's shader scrolls its UVs with alpha blending (an effect's material).
    /// </summary>
    public static bool ContainsUVChangingAlphaBlended(Material material)
    {
        return material != null && material.shader != null && material.shader.name.Contains("UVChanging") && material.shader.name.Contains("AlphaBlended");
    }

    /// <summary>
    /// The shader for the options now set: the low quality variant in Performance, else the full one.
    /// </summary>
    public static Shader GetCurrentQualityShader(Shader shader)
    {
        if (Singleton<Option>.Instance.currentModel == Option.Model.Performance)
            return GetLowQualityShader(shader);
        if (shader != null && shader.name.EndsWith(LowQualitySuffix))
            return Shader.Find(shader.name.Substring(0, shader.name.Length - LowQualitySuffix.Length));
        return shader;
    }

    public static Shader GetLowQualityShader(Shader shader)
    {
        if (shader == null || shader.name.EndsWith(LowQualitySuffix))
            return shader;
        return Shader.Find(shader.name + LowQualitySuffix);
    }
}
