/*
 * Keeps per-character renderer lists and shares material arrays between them through static caches
 * keyed by a material key and a renderer name. FindRenderers gathers skinned, mesh, trail and
 * particle components and renames skinned renderers so their names are unique within the name
 * list. SetLiftTimeMaterials then stores or reuses material arrays under those names, and
 * OptionModelCheck swaps their shaders to match the quality level. AddModelMaterial records a
 * model's original shared materials once, so ResetMaterials can put them back. The three static
 * caches outlive any instance until ClearStaticManagedData empties them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Renderable{
	/// <summary>
	/// initName is the root object's name and the fallback material key; liftTimeName and currName
	/// track the material key last applied.
	/// </summary>
	public string initName = string.Empty, liftTimeName = string.Empty, currName = string.Empty;
	public List<SkinnedMeshRenderer> renderers = new List<SkinnedMeshRenderer>();
	public List<XMotionTrail> m_Trails = new List<XMotionTrail>();
	public List<MeshRenderer> m_meshRenderer = new List<MeshRenderer>();
	public List<ParticleSystem> particles = new List<ParticleSystem>();
	/// <summary>
	/// Names parallel to renderers by index: SetMaterialTo and SetLiftTimeMaterials read
	/// liftTimeNames[i] for renderers[i], so both lists must keep the same length and order.
	/// </summary>
	public List<string> liftTimeNames = new List<string>();

	private bool enablePersonalEffect = true, enableEnablePersonalParticles = true;
	/// <summary>
	/// Material key, then renderer name, maps to the material array shared by every renderer
	/// registered under that pair.
	/// </summary>
	private static Dictionary<string, Dictionary<string, Material[]>> liftTimeMaterials = new Dictionary<string, Dictionary<string, Material[]>>();
	/// <summary>
	/// Renderer names that received the _ToLow suffix; OptionModelCheck gives their materials the
	/// low-quality shader.
	/// </summary>
	private static HashSet<string> lowQuality = new HashSet<string>();
	/// <summary>
	/// Model name maps to its renderer names and original shared materials, captured once by
	/// AddModelMaterial for ResetMaterials.
	/// </summary>
	private static Dictionary<string, KeyValuePair<List<string>, BetterList<Material[]>>> OriginMaterials = new Dictionary<string, KeyValuePair<List<string>, BetterList<Material[]>>>();

	/// <summary>
	/// Renames each renderer so its name is not already in rendererNames, prefixing underscores
	/// until the name is free, and appends the result. Example: the list holds Body, so renderer
	/// Body becomes _Body. With toLowQuality the check uses the suffixed name: Body becomes
	/// Body_ToLow, or _Body_ToLow if Body_ToLow is taken, and that name is added to lowQuality.
	/// </summary>
	public static void SetRendererNames(List<SkinnedMeshRenderer> renderers, List<string> rendererNames, bool toLowQuality = false){
		int rendererCount = renderers.Count;
		for (int i = 0, iMax = renderers.Count; i < iMax; i++){
			string rendererName = renderers[i].name;
			string suffix = toLowQuality ? "_ToLow" : string.Empty;
			if (rendererNames.Contains(rendererName + suffix)){
				while (rendererNames.Contains(rendererName + suffix)){
					rendererName = "_" + rendererName;
				}
				renderers[i].name = rendererName;
			}
			if (toLowQuality){
				renderers[i].name = rendererName = rendererName + "_ToLow";
				lowQuality.Add(rendererName);
			}
			rendererNames.Add(rendererName);
		}
	}

	/// <summary>
	/// Fills the renderer lists that every later material call relies on. Inactive skinned
	/// renderers are included, while particles, trails and mesh renderers use the overload without
	/// that flag.
	/// </summary>
	public void FindRenderers(GameObject gameObject, bool receiveShadows, bool useLightProbes, bool toLowQuality = false){
		initName = liftTimeName = gameObject.name;
		gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true, renderers);
		if (renderers.Count > 0){
			for (int i = 0, iMax = renderers.Count; i < iMax; i++){
				renderers[i].receiveShadows = receiveShadows;
				renderers[i].useLightProbes = useLightProbes;
			}
			SetRendererNames(renderers, liftTimeNames, toLowQuality);
		}
		gameObject.GetComponentsInChildren<ParticleSystem>(particles);
		TELRIRELMainController.ToggleParticleEffect(particles);
		gameObject.GetComponentsInChildren<XMotionTrail>(m_Trails);
		gameObject.GetComponentsInChildren<MeshRenderer>(m_meshRenderer);
		// Mesh renderers under a trail are dropped from m_meshRenderer, so EnablePersonalEffect
		// toggles them only through the trail's GameObject.
		for (int i = 0, iMax = m_Trails.Count; i < iMax; i++){
			MeshRenderer[] tChildTrails = m_Trails[i].gameObject.GetComponentsInChildren<MeshRenderer>();
			for (int j = 0, jMax = tChildTrails.Length; j < jMax; j++){
				m_meshRenderer.Remove(tChildTrails[j]);
			}
		}
	}

	/// <summary>
	/// Swaps a material's shader in place while carrying over its main texture, dye texture and
	/// tint. The tint is read from _DyeColor, else _Color, else _ColorMain. Only the first two are
	/// copied onto the new shader; a non-clear _ColorMain sets _Color to white instead. The early
	/// return avoids resetting properties when the shader is unchanged.
	/// </summary>
	public static void ChangeShaderTo(Shader shader, Material _reference){
		if (_reference.shader == shader)
			return;

		Color tempColor = Color.clear; bool isColor = false;
		if (_reference.HasProperty("_DyeColor")){
			tempColor = _reference.GetColor("_DyeColor");
			isColor = true;
		}else if (_reference.HasProperty("_Color")){
			tempColor = _reference.GetColor("_Color");
			isColor = true;
		}else if (_reference.HasProperty("_ColorMain")){
			tempColor = _reference.GetColor("_ColorMain");
		}

		Texture tempTex = null;
		if (_reference.HasProperty("_DyeTex"))
			tempTex = _reference.GetTexture("_DyeTex");

		// _MainTexture, when present, overrides mainTexture; the texture is written back to
		// _MainTexture if the new shader has it, otherwise to _MainTex.
		Texture tempMainTex = _reference.mainTexture;
		if (_reference.HasProperty("_MainTexture"))
			tempMainTex = _reference.GetTexture("_MainTexture");

		_reference.shader = shader;
		if (_reference.HasProperty("_MainTexture"))
			_reference.SetTexture("_MainTexture", tempMainTex);
		else
			_reference.SetTexture("_MainTex", tempMainTex);

		if (isColor){
			if (_reference.HasProperty("_Color"))
				_reference.SetColor("_Color", tempColor);
			else if (_reference.HasProperty("_DyeColor"))
				_reference.SetColor("_DyeColor", tempColor);

		}
		else if (tempColor != Color.clear){
			if (_reference.HasProperty("_Color"))
				_reference.SetColor("_Color", Color.white);
		}
			
		if (tempTex != null)
			_reference.SetTexture("_DyeTex", tempTex);
	}

	/// <summary>
	/// Writes the tint to _Color, or to _DyeColor if only that exists; materials with neither are
	/// left unchanged.
	/// </summary>
	public static void ChangeShaderColorTo(Color colour, Material _reference){
		if (_reference.HasProperty("_Color"))
			_reference.SetColor("_Color", colour);
		else if (_reference.HasProperty("_DyeColor"))
			_reference.SetColor("_DyeColor", colour);
	}

	/// <summary>
	/// Puts back the shared materials that AddModelMaterial recorded for initName, matched by
	/// index, so renderers must be in the order they had when recorded. Does nothing when no record
	/// exists for this model.
	/// </summary>
	public void ResetMaterials(){
		if (string.IsNullOrEmpty(initName) || renderers.Count == 0 || OriginMaterials.Count == 0 ||
            !OriginMaterials.ContainsKey(initName))
			return;
		liftTimeNames = OriginMaterials[initName].Key;
		BetterList<Material[]> materials = OriginMaterials[initName].Value;
		for (int i = 0, iMax = materials.size; i < iMax; i++){
			renderers[i].sharedMaterials = materials[i];
		}
		liftTimeName = initName;
	}

	/// <summary>
	/// Applies cached arrays only for a key that already exists. currName is set even when the key
	/// is missing, and renderers whose name has no entry keep their materials.
	/// </summary>
	public void SetMaterialTo(string materialKeyName){
		currName = materialKeyName;
		if (!liftTimeMaterials.ContainsKey(materialKeyName))
			return;
		// A count mismatch means the names were not set for these renderers, so nothing is
		// applied.
		if (liftTimeNames.Count != renderers.Count)
			return;

		Dictionary<string, Material[]> materials = getLiftTimeMaterials(materialKeyName);
		for (int i = 0, iMax = renderers.Count; i < iMax; i++){
			string rendererName = liftTimeNames[i];
			if (string.IsNullOrEmpty(rendererName) || !materials.ContainsKey(rendererName)) continue;
			Material[] mats = materials[rendererName];
			renderers[i].sharedMaterials = mats;
		}
	}

	/// <summary>
	/// The flag starts true, so a first call with true does nothing. Trails are toggled by
	/// activating their GameObjects; other mesh renderers are toggled through enabled.
	/// </summary>
	public void EnablePersonalEffect(bool yes){
		if (enablePersonalEffect != yes){
			enablePersonalEffect = yes;
			for (int i = 0, iMax = m_Trails.Count; i < iMax; i++){
				if (m_Trails[i].gameObject.activeSelf != yes)
					m_Trails[i].gameObject.SetActive(yes);
			}
			for (int i = 0, iMax = m_meshRenderer.Count; i < iMax; i++){
				if (m_meshRenderer[i].enabled != yes)
					m_meshRenderer[i].enabled = yes;
			}
		}
	}

	public void EnablePersonalParticles(bool yes){
		if (enableEnablePersonalParticles != yes){
			enableEnablePersonalParticles = yes;
			for (int i = 0, iMax = particles.Count; i < iMax; i++){
				particles[i].enableEmission = yes;
			}
		}
	}

	/// <summary>
	/// Reads or fills the cache for the chosen key. The first renderer seen with a given name
	/// donates its own material instances, and later renderers with that name get the same array.
	/// Renderers also owned by wingRenderable are skipped. Afterwards every array under this key
	/// gets the quality shader, not just the ones touched here.
	/// </summary>
	public void SetLiftTimeMaterials(string materialKey = null, Renderable wingRenderable = null){
		if (!string.IsNullOrEmpty(materialKey))
			currName = liftTimeName = materialKey;
		else
			currName = liftTimeName = initName;
		Dictionary<string, Material[]> materials = getLiftTimeMaterials(liftTimeName);
		for (int i = 0, iMax = renderers.Count; i < iMax; i++){
			if (wingRenderable != null && wingRenderable.renderers.Contains(renderers[i]))
				continue;
			string name = liftTimeNames[i];
			if (!materials.ContainsKey(name))
				materials.Add(name, renderers[i].materials);
			renderers[i].materials = materials[name];
		}
		OptionModelCheck(materials);
	}

	/// <summary>
	/// Creates an empty entry on first lookup, so any call with a new key adds that key to the
	/// cache.
	/// </summary>
	private static Dictionary<string, Material[]> getLiftTimeMaterials(string Key){
		if (!liftTimeMaterials.ContainsKey(Key))
			liftTimeMaterials.Add(Key, new Dictionary<string, Material[]>());
		return liftTimeMaterials[Key];
	}

	/// <summary>
	/// The first array registered for a key and renderer name is kept; later calls for the same
	/// pair are ignored.
	/// </summary>
	public static void AddLiftTimeMaterials(string key, string rendererName, Material[] mats){
		Dictionary<string, Material[]> materials = getLiftTimeMaterials(key);
		if (!materials.ContainsKey(rendererName))
			materials.Add(rendererName, mats);
	}

	/// <summary>
	/// Re-applies quality shaders to every cached array after the quality option changes.
	/// </summary>
	public static void OnOptionModelChanged(){
		foreach (KeyValuePair<string, Dictionary<string, Material[]>> keys in liftTimeMaterials){
			Dictionary<string, Material[]> tempMaterials = keys.Value;
			OptionModelCheck(tempMaterials);
		}
	}

	/// <summary>
	/// Materials under renderer names in lowQuality get GetLowQualityShader, all others
	/// GetCurrentQualityShader; ChangeShaderTo skips materials already on the chosen shader.
	/// </summary>
	public static void OptionModelCheck(Dictionary<string, Material[]> _liftTimeMaterials){
		foreach (KeyValuePair<string, Material[]> keys in _liftTimeMaterials){
			Material[] mats = keys.Value;
			for (int i = 0, iMax = mats.Length; i < iMax; i++){
				if (lowQuality.Contains(keys.Key)){
					ChangeShaderTo(ShaderSettings.GetLowQualityShader(mats[i].shader), mats[i]);
				}
				else{
					ChangeShaderTo(ShaderSettings.GetCurrentQualityShader(mats[i].shader), mats[i]);
				}
			}
		}
	}

	/// <summary>
	/// Records a model's renderer names and shared materials only on the first call for modelName.
	/// Materials are read before SetRendererNames renames the renderers into a fresh name list, so
	/// names are unique within this model.
	/// </summary>
	public static void AddModelMaterial(string modelName, GameObject gameobject){
		if (!OriginMaterials.ContainsKey(modelName)){
			List<SkinnedMeshRenderer> listRenderers = new List<SkinnedMeshRenderer>();
			gameobject.GetComponentsInChildren(true, listRenderers);
			int count = listRenderers.Count;
			BetterList<Material[]> materials = new BetterList<Material[]>(count);
			List<string> rendererNames = new List<string>();
			for (int i = 0; i < count; i++){
				materials.Add(listRenderers[i].sharedMaterials);
			}
			SetRendererNames(listRenderers, rendererNames);
			OriginMaterials.Add(modelName, new KeyValuePair<List<string>, BetterList<Material[]>>(rendererNames, materials));
		}
	}

	/// <summary>
	/// Empties the static caches here and in the two other classes named, so the next FindRenderers
	/// and AddModelMaterial start from nothing.
	/// </summary>
	public static void ClearStaticManagedData(){
		CharController.ClearStaticManagedData();
		HitFlash.ClearStaticManagedData();
        liftTimeMaterials.Clear();
		lowQuality.Clear();
		OriginMaterials.Clear();
	}
}
