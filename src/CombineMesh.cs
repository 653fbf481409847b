/*
 * Merges a model's separate skinned renderers, and optionally its plain mesh-filter parts, into
 * one SkinnedMeshRenderer on a new child object that draws with a single material. Awake collects
 * the distinct base file names in a model folder, instantiates each one from Resources, passes it
 * to CombineSkinnedMesh and lines the copies up along the x axis. Both merging methods follow the
 * same order: bake or take each part's mesh, shift its bone indices into one shared bone list,
 * combine the meshes in world space, and build bind poses against the root. They then optionally
 * pack the main textures into an atlas and remap the UVs, and finally destroy the source
 * renderers. The static flags isCombineSkinnedMesh and isCombineMesh are shared by all callers and
 * gate each method; both start out false.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CombineMesh : MonoBehaviour
{
    /// <summary>
    /// Scans the model folder, keeps one entry per base name that is not in ignoreModel, then
    /// loads, merges and places each model in list order.
    /// </summary>
    void Awake()
    {
        List<string> nameList = new List<string>();
        // The relative path resolves against the process's current working directory, not against
        // the Resources folder.
        string[] fileList = System.IO.Directory.GetFiles("Assets/AssetBundle/Resources/Model");
        if (fileList != null)
        {
            for (int i = 0; i < fileList.Length; i++)
            {
                // Only a backslash is treated as a separator. For "Model\hero.prefab" the last
                // piece is "hero.prefab" and the split on '.' gives "hero". "hero.prefab.meta"
                // also gives "hero", which is why duplicates are filtered below.
                string[] split = fileList[i].Split('\\');
                string[] fileName = split[split.Length - 1].Split('.');

                // The match is exact and case-sensitive against the base name without extension.
                if (ignoreModel.Contains(fileName[0]))
                {
                    continue;
                }

                if (!nameList.Contains(fileName[0]))
                {
                    nameList.Add(fileName[0]);
                }
            }
        }

        for (int i = 0; i < nameList.Count; i++)
        {
            // Resources.Load takes a path relative to a Resources folder and without extension, so
            // "Model/hero" maps to the scanned folder.
            GameObject item = LoadModel("Model/" + nameList[i]);
            if (item == null)
            {
                continue;
            }

            CombineSkinnedMesh(item);
           

            // i indexes nameList, so a model that fails to load leaves an empty slot. The fourth
            // name (i = 3) is placed at x = 7.5.
            Vector3 pos = Vector3.zero + Vector3.right * 2.5f * i;
            item.transform.position = pos;
        }
    }

    private GameObject LoadModel(string path)
    {
        // The "as" cast yields null when the asset is missing or is not a GameObject, and the
        // caller then skips it.
        GameObject model = Resources.Load(path) as GameObject;
        if (model != null)
        {
            return Instantiate(model) as GameObject;
        }

        return null;
    }

    /// <summary>
    /// Being a public field, Unity serializes it, so values set in the inspector are in place when
    /// Awake reads it.
    /// </summary>
    public List<string> ignoreModel = new List<string>();

    /// <summary>
    /// 开启模型Mesh合并
    /// </summary>
    public static bool isCombineMesh;
    /// <summary>
    /// 开启骨骼模型Mesh合并
    /// </summary>
    public static bool isCombineSkinnedMesh = false;


    /// <summary>
    /// Replaces every SkinnedMeshRenderer under obj with one renderer on a new "MeshRenderer"
    /// child. Nothing happens when the flag is off, the name is excluded, or there is only one
    /// renderer with one material.
    /// </summary>
    public static void CombineSkinnedMesh(GameObject obj)
    {
        if (!isCombineSkinnedMesh)
            return;

        // Names are lowered before matching, so an instance named "Portal_A(Clone)" is also
        // skipped.
        if (obj.name.ToLower().Contains("cs003") || obj.name.ToLower().Contains("monster11") || obj.name.ToLower().Contains("portal"))
        {
            return;
        }

        SkinnedMeshRenderer[] smeshs = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
        // With no skinned renderer, or a first renderer without materials, there is nothing to
        // build the merged material from, so it logs and stops.
        if (smeshs.Length == 0 || smeshs[0].sharedMaterials.Length == 0)
        {
            Debug.Log(obj.name + " failed!");
            return;
        }

        if (smeshs.Length == 1 && smeshs[0].materials.Length == 1)
        {
            return;
        }

        // With obj at the origin and at unit scale, the world matrices used for combining stay
        // close to obj's own space. Only the scale is put back at the end; Awake sets the position
        // afterwards.
        obj.transform.position = Vector3.zero;

        Vector3 tempScale = obj.transform.localScale;
        obj.transform.localScale = Vector3.one;

        // Every child Rigidbody is made kinematic so physics no longer moves these transforms.
        Rigidbody[] r = obj.GetComponentsInChildren<Rigidbody>();
        if (r != null)
        {
            for (int i = 0; i < r.Length; i++)
            {
                r[i].isKinematic = true;
            }
        }

        List<Transform> transforms = new List<Transform>();
        List<BoneWeight> boneWeights = new List<BoneWeight>();
        //CombineInstance贴图合并数组
        List<CombineInstance> combineList = new List<CombineInstance>();
        //读取所有Texture2D
        List<Texture2D> textureList = new List<Texture2D>();
        //判断是否存在有多套贴图的模型
        HashSet<Texture2D> t2dHash = new HashSet<Texture2D>();
        // Holds every material's texture of every part in order, duplicates included, whereas
        // t2dHash keeps only distinct ones.
        List<Texture2D> textureList2 = new List<Texture2D>();
        //模型中每一部分的顶点数量，用于修正UV坐标
        List<int> totalVertexCount = new List<int>();

        // count is the total submesh count and sizes vertexCount. Entries are written one per
        // renderer by index, so any extra slots keep the value zero.
        int count = 0;
        for (int i = 0; i < smeshs.Length; i++)
        {
            count += smeshs[i].sharedMesh.subMeshCount;

            // Each renderer's own scale is reset to one before its pose is baked.
            smeshs[i].transform.localScale = Vector3.one;
        }

        int[] vertexCount = new int[count];

        //骨骼计数
        int bonesCount = 0;
        //遍历所有模型
        for (int idx = 0; idx < smeshs.Length; idx++)
        {
            SkinnedMeshRenderer smr = smeshs[idx];

            //获取骨骼权重
            BoneWeight[] bws = smr.sharedMesh.boneWeights;
            //遍历BoneWeights重新设置骨骼索引
            for (int i = 0; i < bws.Length; i++)
            {
                //存储骨骼权重
                BoneWeight bw = bws[i];
                // Shifts indices into the shared bone list. If the first part has 20 bones, a
                // second-part vertex bound to bone 3 now points at 23, which is where that bone
                // sits in transforms.
                bw.boneIndex0 += bonesCount;
                bw.boneIndex1 += bonesCount;
                bw.boneIndex2 += bonesCount;
                bw.boneIndex3 += bonesCount;
                boneWeights.Add(bw);
            }
            //获取骨骼
            bonesCount += smr.bones.Length;
            //遍历模型对应骨骼
            foreach (Transform t in smr.bones)
            {
                transforms.Add(t);
            }

            // A texture is added only when present; the atlas branch later requires one per part.
            if (smr.material.mainTexture != null)
            {
                textureList.Add(smr.renderer.material.mainTexture as Texture2D);
            }

            CombineInstance combine;
            combine = new CombineInstance();
            Mesh mesh = new Mesh();
            // BakeMesh captures the current pose into a fresh mesh in the renderer's local space,
            // and combine.transform then places it in world space.
            smr.BakeMesh(mesh);
            combine.mesh = mesh;
            // These per-part vertex counts tell the UV loops where each part's vertices start and
            // end in the merged mesh.
            vertexCount[idx] = combine.mesh.vertexCount;
            combine.transform = smr.transform.localToWorldMatrix;
            combineList.Add(combine);

            // t2dHash gathers the distinct textures over all materials, and its size decides below
            // whether an atlas is needed.
            for (int i = 0; i < smr.materials.Length; i++)
            {
                textureList2.Add(smr.renderer.materials[i].mainTexture as Texture2D);
                t2dHash.Add(smr.renderer.materials[i].mainTexture as Texture2D);
            }
        }
        //遍历骨骼
        List<Matrix4x4> bindPoses = new List<Matrix4x4>();
        for (int i = 0; i < transforms.Count; i++)
        {
            // Entry i pairs with transforms[i], so the order must match the shifted bone indices
            // and the bones array set later.
            bindPoses.Add(transforms[i].worldToLocalMatrix * obj.transform.worldToLocalMatrix);
        }

        //创建子物体存储combine后的Mesh
        GameObject go = new GameObject("MeshRenderer");
        // The child sits at an identity local transform so its space matches obj's.
        go.transform.parent = obj.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        SkinnedMeshRenderer r2 = go.AddComponent<SkinnedMeshRenderer>();
        r2.sharedMesh = new Mesh();
        r2.sharedMesh.name = obj.name;
        // mergeSubMeshes = true gives a single submesh, and useMatrices = true applies each
        // combine.transform. Vertices are appended in combineList order, which the UV remapping
        // relies on.
        r2.sharedMesh.CombineMeshes(combineList.ToArray(), true, true);

        //重新计算UV坐标
        Texture2D combineTexture = null;

        // All three UV channels are read so each can be remapped into the atlas separately.
        Vector2[] decomuv = r2.sharedMesh.uv;
        Vector2[] decomuv2 = r2.sharedMesh.uv1;
        Vector2[] decomuv3 = r2.sharedMesh.uv2;
        Vector2[] comuv = new Vector2[decomuv.Length];
        Vector2[] combineuv2 = new Vector2[decomuv2.Length];
        Vector2[] combineuv3 = new Vector2[decomuv3.Length];

        // Build an atlas only when the parts use more than one distinct main texture and each
        // part has one. Otherwise the UVs and the first material's texture stay unchanged.
        if (t2dHash.Count > 1 && textureList.Count == smeshs.Length)
        {
            combineTexture = new Texture2D(512, 512);
            // PackTextures returns one rect per input, in normalized atlas coordinates and in the
            // same order as textureList, which is also the order of the parts. The padding is 0
            // and the maximum size is 512.
            Rect[] uvs = combineTexture.PackTextures(textureList.ToArray(), 0, 512, false);
            Rect[] uvs2 = new Texture2D(512, 512).PackTextures(textureList2.ToArray(), 0, 512, false);

            // Walks the vertices part by part. With vertexCount = [100, 50], vertices 0..99 use
            // uvs[0]; at i = 99, 99 == 100 + 0 - 1, so vertexIndex becomes 100 and index 1, and
            // vertices 100..149 use uvs[1]. Lerp moves u = 0.5 into a rect spanning 0.5..1 as
            // 0.75; Mathf.Lerp clamps t to 0..1.
            int index = 0;
            int vertexIndex = 0;
            for (int i = 0; i < comuv.Length; i++)
            {
                comuv[i].x = Mathf.Lerp(uvs[index].xMin, uvs[index].xMax, decomuv[i].x);
                comuv[i].y = Mathf.Lerp(uvs[index].yMin, uvs[index].yMax, decomuv[i].y);
                if (i == vertexCount[index] + vertexIndex - 1)
                {
                    vertexIndex += vertexCount[index];
                    index++;
                }
            }

            // The counters restart so the second channel is walked with the same part boundaries.
            index = 0;
            vertexIndex = 0;
            for (int i = 0; i < combineuv2.Length; i++)
            {
                combineuv2[i].x = Mathf.Lerp(uvs[index].xMin, uvs[index].xMax, decomuv2[i].x);
                combineuv2[i].y = Mathf.Lerp(uvs[index].yMin, uvs[index].yMax, decomuv2[i].y);
                if (i == vertexCount[index] + vertexIndex - 1)
                {
                    vertexIndex += vertexCount[index];
                    index++;
                }
            }
            // The third channel uses the same boundaries again.
            index = 0;
            vertexIndex = 0;
            for (int i = 0; i < combineuv3.Length; i++)
            {
                combineuv3[i].x = Mathf.Lerp(uvs[index].xMin, uvs[index].xMax, decomuv3[i].x);
                combineuv3[i].y = Mathf.Lerp(uvs[index].yMin, uvs[index].yMax, decomuv3[i].y);
                if (i == vertexCount[index] + vertexIndex - 1)
                {
                    vertexIndex += vertexCount[index];
                    index++;
                }
            }
        }

        //创建材质并赋值
        Material mat = new Material(smeshs[0].sharedMaterials[0].shader);
        // The merged material copies both the shader and the properties of the first part's first
        // shared material.
        mat.CopyPropertiesFromMaterial(smeshs[0].sharedMaterials[0]);

        // The atlas texture and the remapped UVs are applied together, so the UVs always match the
        // texture in use.
        if (combineTexture != null)
        {
            mat.mainTexture = combineTexture;
            r2.sharedMesh.uv = comuv;
            r2.sharedMesh.uv1 = combineuv2;
            r2.sharedMesh.uv2 = combineuv3;
        }
        

        r2.sharedMaterial = mat;
        // The bones array must be in the same order as the bind poses and the shifted bone
        // indices.
        r2.bones = transforms.ToArray();
        // Looks up "Reference/Hips" under the root of the first bone and falls back to
        // "Reference/APControl"; if neither exists, rootBone ends up null.
        Transform trans = transforms[0].root.FindChild("Reference/Hips");
        r2.rootBone = trans == null ? transforms[0].root.FindChild("Reference/APControl") : trans;
        r2.sharedMesh.boneWeights = boneWeights.ToArray();
        r2.sharedMesh.bindposes = bindPoses.ToArray();
        // Bounds are recomputed after optimizing, so culling uses the merged geometry.
        r2.sharedMesh.Optimize();
        r2.sharedMesh.RecalculateBounds();

        // Light probes are turned on only for objects whose lowered name contains "monster".
        if (obj.name.ToLower().Contains("monster"))
        {
            r2.useLightProbes = true;
        }
        else
        {
            r2.useLightProbes = false;
        }


        //摧毁原模型对应的Render
        //去除SkinnedMeshRenderer下对应的Mesh
        obj.transform.localScale = tempScale;
        // DestroyImmediate removes the components at once instead of at the end of the frame, so
        // the old renderers are gone when the method returns.
        for (int i = 0; i < smeshs.Length; i++)
        {
            // The whole GameObject of each source renderer is removed, including its children,
            // except the root object, which only loses its renderer.
            if (smeshs[i].gameObject == obj)
            {
                DestroyImmediate(smeshs[i]);
            }
            else
            {
                DestroyImmediate(smeshs[i].gameObject);
            }
        }
    }


    /// <summary>
    /// MeshFilter网格合并到SkinnedMeshRenderer
    /// </summary>
    /// <param name="obj"></param>
    public static void CombineMeshToSkinned(GameObject obj)
    {
        // Unlike CombineSkinnedMesh, this method also includes inactive children and puts the
        // original position back. It always packs a 128-sized atlas when at least one texture is
        // found and always enables light probes. Each mesh-filter part becomes rigidly bound to
        // its own transform, which is added as a bone.
        if (!isCombineMesh)
            return;

        // The true argument includes renderers and filters on inactive objects.
        SkinnedMeshRenderer[] smeshs = obj.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        MeshFilter[] mfs = obj.GetComponentsInChildren<MeshFilter>(true);

        // Fewer than two parts in total leaves nothing to merge.
        if (smeshs.Length + mfs.Length < 2)
            return;

        // The position is saved here and restored before the sources are destroyed.
        Vector3 tempPos = obj.transform.position;
        obj.transform.position = Vector3.zero;

        Rigidbody[] r = obj.GetComponentsInChildren<Rigidbody>();
        if (r != null)
        {
            for (int i = 0; i < r.Length; i++)
            {
                r[i].isKinematic = true;
            }
        }

        List<Transform> transforms = new List<Transform>();
        List<BoneWeight> boneWeights = new List<BoneWeight>();
        List<CombineInstance> combineList = new List<CombineInstance>();
        List<Texture2D> textureList = new List<Texture2D>();
        //判断是否存在有多套贴图的模型
        List<Texture2D> textureList2 = new List<Texture2D>();
        //模型中每一部分的顶点数量，用于修正UV坐标
        List<int> totalVertexCount = new List<int>();

        int count = 0;
        for (int i = 0; i < smeshs.Length; i++)
        {
            count += smeshs[i].sharedMesh.subMeshCount;

            smeshs[i].transform.localScale = Vector3.one;
        }

        // Mesh filters add their submeshes to count, and their vertexCount slots follow those of
        // the skinned parts.
        for (int i = 0; i < mfs.Length; i++)
        {
            count += mfs[i].sharedMesh.subMeshCount;
        }

        int[] vertexCount = new int[count];

        int bonesCount = 0;

        for (int idx = 0; idx < smeshs.Length; idx++)
        {
            SkinnedMeshRenderer smr = smeshs[idx];
            BoneWeight[] bws = smr.sharedMesh.boneWeights;
            for (int i = 0; i < bws.Length; i++)
            {
                BoneWeight bw = bws[i];
                bw.boneIndex0 += bonesCount;
                bw.boneIndex1 += bonesCount;
                bw.boneIndex2 += bonesCount;
                bw.boneIndex3 += bonesCount;
                boneWeights.Add(bw);
            }
            bonesCount += smr.bones.Length;
            foreach (Transform bone in smr.bones)
            {
                transforms.Add(bone);
            }

            if (smr.material.mainTexture != null)
            {
                textureList.Add(smr.renderer.material.mainTexture as Texture2D);
            }

            CombineInstance combine;
            combine = new CombineInstance();
            Mesh mesh = new Mesh();
            smr.BakeMesh(mesh);
            combine.mesh = mesh;
            vertexCount[idx] = combine.mesh.vertexCount;
            combine.transform = smr.transform.localToWorldMatrix;
            combineList.Add(combine);
        }

        for (int idx = 0; idx < mfs.Length; idx++)
        {
            MeshFilter mf = mfs[idx];
            // The BoneWeight structs start zeroed, so after adding bonesCount all four indices
            // point at the single bone added for this filter. With 30 skinned bones before it, the
            // first filter's vertices bind to bone 30 with full weight.
            BoneWeight[] boneweights = new BoneWeight[mf.sharedMesh.vertexCount];

            for (int i = 0; i < boneweights.Length; i++)
            {
                boneweights[i].boneIndex0 += bonesCount;
                boneweights[i].boneIndex1 += bonesCount;
                boneweights[i].boneIndex2 += bonesCount;
                boneweights[i].boneIndex3 += bonesCount;
                boneweights[i].weight0 = 1;
                boneweights[i].weight1 = 0;
                boneweights[i].weight2 = 0;
                boneweights[i].weight3 = 0;
                boneWeights.Add(boneweights[i]);
            }

            bonesCount += 1;
            // The filter's own transform serves as its bone, so the merged part keeps following
            // that transform.
            transforms.Add(mf.transform);

            // A filter may have no renderer, and then it contributes no texture.
            if (mf.renderer != null && mf.renderer.material.mainTexture != null)
            {
                textureList.Add(mf.renderer.material.mainTexture as Texture2D);
            }

            CombineInstance combine;
            combine = new CombineInstance();
            // The shared mesh is used as is, since it has no pose to bake; its world matrix places
            // it.
            combine.mesh = mf.sharedMesh;
            vertexCount[smeshs.Length + idx] = combine.mesh.vertexCount;
            combine.transform = mf.transform.localToWorldMatrix;
            combineList.Add(combine);
        }

        List<Matrix4x4> bindPoses = new List<Matrix4x4>();
        for (int i = 0; i < transforms.Count; i++)
        {
            bindPoses.Add(transforms[i].worldToLocalMatrix * obj.transform.worldToLocalMatrix);
        }

        GameObject go = new GameObject("MeshRenderer");
        go.transform.parent = obj.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        SkinnedMeshRenderer r2 = go.AddComponent<SkinnedMeshRenderer>();
        r2.sharedMesh = new Mesh();
        r2.sharedMesh.CombineMeshes(combineList.ToArray(), true, true);

        // The atlas may grow to at most 128 pixels per side.
        Texture2D t = new Texture2D(128, 128);
        Rect[] uvs = t.PackTextures(textureList.ToArray(), 0, 128);
        Rect[] uvs2 = new Texture2D(128, 128).PackTextures(textureList2.ToArray(), 0, 128);

        Vector2[] decomuv = r2.sharedMesh.uv;
        Vector2[] decomuv2 = r2.sharedMesh.uv1;
        Vector2[] decomuv3 = r2.sharedMesh.uv2;
        Vector2[] comuv = new Vector2[decomuv.Length];
        Vector2[] combineuv2 = new Vector2[decomuv2.Length];
        Vector2[] combineuv3 = new Vector2[decomuv3.Length];

        int index = 0;
        int vertexIndex = 0;
        // When no texture was packed, the loops are skipped and the zero-filled UV arrays are
        // still assigned below.
        if (uvs.Length != 0)
        {
            for (int i = 0; i < comuv.Length; i++)
            {
                comuv[i].x = Mathf.Lerp(uvs[index].xMin, uvs[index].xMax, decomuv[i].x);
                comuv[i].y = Mathf.Lerp(uvs[index].yMin, uvs[index].yMax, decomuv[i].y);
                if (i == vertexCount[index] + vertexIndex - 1)
                {
                    vertexIndex += vertexCount[index];
                    index++;
                }
            }
            index = 0;
            vertexIndex = 0;
            for (int i = 0; i < combineuv2.Length; i++)
            {
                combineuv2[i].x = Mathf.Lerp(uvs[index].xMin, uvs[index].xMax, decomuv2[i].x);
                combineuv2[i].y = Mathf.Lerp(uvs[index].yMin, uvs[index].yMax, decomuv2[i].y);
                if (i == vertexCount[index] + vertexIndex - 1)
                {
                    vertexIndex += vertexCount[index];
                    index++;
                }
            }
            index = 0;
            vertexIndex = 0;
            for (int i = 0; i < combineuv3.Length; i++)
            {
                combineuv3[i].x = Mathf.Lerp(uvs[index].xMin, uvs[index].xMax, decomuv3[i].x);
                combineuv3[i].y = Mathf.Lerp(uvs[index].yMin, uvs[index].yMax, decomuv3[i].y);
                if (i == vertexCount[index] + vertexIndex - 1)
                {
                    vertexIndex += vertexCount[index];
                    index++;
                }
            }
        }

        // The first mesh filter's material takes priority; the first skinned part's material is
        // used only when there are no filters.
        Material srcMat = mfs.Length > 0 ? mfs[0].renderer.sharedMaterials[0] : smeshs[0].sharedMaterials[0];
        Material mat = new Material(srcMat.shader);
        mat.CopyPropertiesFromMaterial(srcMat);
        mat.mainTexture = t;
        r2.sharedMesh.uv = comuv;
        r2.sharedMesh.uv1 = combineuv2;
        r2.sharedMesh.uv2 = combineuv3;
        r2.sharedMaterial = mat;
        r2.bones = transforms.ToArray();
        // Only "Reference/Hips" is tried here, with no fallback.
        r2.rootBone = transforms[0].root.FindChild("Reference/Hips");
        r2.sharedMesh.boneWeights = boneWeights.ToArray();
        r2.sharedMesh.bindposes = bindPoses.ToArray();
        r2.sharedMesh.Optimize();
        r2.sharedMesh.RecalculateBounds();
        r2.useLightProbes = true;

        // The position is put back before any source component is removed.
        obj.transform.position = tempPos;
        for (int i = 0; i < smeshs.Length; i++)
        {
            if (smeshs[i].gameObject == obj)
            {
                DestroyImmediate(smeshs[i]);
            }
            else
            {
                DestroyImmediate(smeshs[i].gameObject);
            }
        }
        // Only the filter and renderer components are removed; their GameObjects stay because
        // their transforms are now bones of the merged renderer.
        for (int i = 0; i < mfs.Length; i++)
        {
            if (mfs[i].renderer)
            {
                DestroyImmediate(mfs[i].renderer);
            }
            DestroyImmediate(mfs[i]);
        }
    }
}
