/*
 * Runs once at Start: every material on child MeshRenderers and SkinnedMeshRenderers gets the
 * shader that Shader.Find returns for its current shader name, then the component destroys itself.
 */
using UnityEngine;

public class AttachShader : MonoBehaviour
{
    void Start()
    {
        var meshes = this.transform.GetComponentsInChildren<MeshRenderer>();
        foreach (var mr in meshes)
        {
            foreach (var mat in mr.materials)
            {
                var s = Shader.Find(mat.shader.name);
                // A name that Shader.Find cannot resolve leaves the material's existing shader in
                // place.
                if (s != null)
                    mat.shader = s;
            }
        }

        var skins = this.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var skin in skins)
        {
            foreach (var mat in skin.materials)
            {
                var s = Shader.Find(mat.shader.name);
                if (s != null)
                    mat.shader = s;
            }
        }

        Destroy(this);
    }
}
