/*
 * Loads Resources assets into a path-keyed cache, a bounded number of coroutines at a time, and
 * keeps separate caches of sound and effect assets keyed by bare file name. Load cleans the
 * request sets and starts _ThresholdLoad, which hands each file to _LoadFile and reports progress
 * through a Listener as each one finishes. Loaded models, effects, UI prefabs and materials are
 * instantiated and destroyed once per file name, tracked in a static set. UpdateMap drops entries
 * the next room no longer needs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class ResourcesLoader : MonoBehaviour{
	/// <summary>
	/// The default callbacks only log, and callers replace them. onLoadComplete receives the start
	/// time read from realtimeSinceStartup, not an elapsed time.
	/// </summary>
	public class Listener{

		public Action<int, int> onLoadProgress = (progress, count) => {
			DebugFight.Log(progress + "/" + count);
		};
		public Action<float> onLoadComplete = (fTime) => {
			DebugFight.Log("load end.");
		};
	}

	private Dictionary<string, UnityEngine.Object> map = new Dictionary<string, UnityEngine.Object>();

	private Dictionary<string, UnityEngine.Object> SoundMap = new Dictionary<string, UnityEngine.Object>();
	private Dictionary<string, UnityEngine.Object> SFXMap = new Dictionary<string, UnityEngine.Object>();
	public bool LoadSound = false;

	/// <summary>
	/// Shared across loader instances, so each file is instantiated and destroyed only the first
	/// time any loader loads it.
	/// </summary>
	static HashSet<string> createNDestroyList = new HashSet<string>();

	/// <summary>
	/// A null soundData turns LoadSound off for this call and later ones. The sets passed in are
	/// modified in place: empty and null entries are removed.
	/// </summary>
	public void Load(HashSet<string> list, HashSet<string> soundData, Listener listener, int threshold = 3){
		List<string> tNeedPreload = RemoveDuplicateOrInvalidFromList(list);
		if (soundData == null){
			LoadSound = false;
		}
		List<string> tSoundList = null;
		if (LoadSound){
			tSoundList = RemoveDuplicateOrInvalidFromList(soundData);
		}
		StartCoroutine(_ThresholdLoad(tNeedPreload, tSoundList, listener, threshold));
	}

	List<string> RemoveDuplicateOrInvalidFromList(HashSet<string> set){
		set.Remove(string.Empty);
		set.Remove(null);
		List<string> list = set.ToList();
		return list;
	}



	/// <summary>
	/// Runs at most threshold loads at once; threshold must be at least one, or the wait never ends
	/// for a non-empty list. IDs 1 to threshold circulate through threadQueue for logging. Files
	/// come first, then sounds: with 3 files and 2 sounds, i = 4 picks soundData[1].
	/// </summary>
	IEnumerator _ThresholdLoad(List<string> list, List<string> soundData, Listener listener, int threshold){
		int _threshold = 0;
		int progress = 0;

		Queue<int> threadQueue = new Queue<int>(threshold);
		for (int i = 0; i < threshold; i++)
			threadQueue.Enqueue(i + 1);

		int TotalCount = list.Count;
		if (LoadSound){
			TotalCount += soundData.Count;
		}

		float startTime = Time.realtimeSinceStartup;
		for (int i = 0; i < TotalCount; i++){
			while (_threshold >= threshold)
				yield return null;

			int threadID = threadQueue.Dequeue();
			string file = i < list.Count ? list[i] : soundData[i - list.Count];
			DebugFight.Log("<Thread" + threadID + " Start, Load : " + file + " ...");

			// The callback frees a slot and returns its ID, then reports progress; onLoadComplete
			// fires when the last callback brings progress to TotalCount.
			StartCoroutine(_LoadFile(threadID, file, (pFile, pThread) => {
				threadQueue.Enqueue(pThread);
				DebugFight.Log("Thread" + pThread + " Returned>, End Load : " + pFile + " ");
				_threshold--;
				listener.onLoadProgress(++progress, TotalCount);
				if (progress == TotalCount)
					listener.onLoadComplete(startTime);
			}));
			_threshold++;
		}

		// With nothing to load no callback runs, so completion is reported here instead.
		if (TotalCount == 0)
			listener.onLoadComplete(startTime);
	}


	/// <summary>
	/// The callback runs on every path, including already-cached and missing files, so progress
	/// always reaches the total.
	/// </summary>
	IEnumerator _LoadFile(int inThread, string file, Action<string, int> callback){
		// ここでやっているコード量はさほど多くない。
		// むしろfileをloadすることで同期がはいり、
		// 中断（次の描画まで遅延）が発生。
		if (!map.ContainsKey(file)){
			UnityEngine.Object asset = Resources.Load(file);
			yield return null;
			if (asset == null){
				DebugFight.Log("Thread" + inThread + ", (X) " + file + " is not exist.");
			}
			else{
				map.Add(file, asset);
				DebugFight.Log("Thread" + inThread + ",  Async PreLoading ...OK => " + file);
				CreateAndDestroy(file, asset);
				CreateFileNameMap(file, asset);
			}
		}
		callback(file, inThread);
	}


	/// <summary>
	/// Loads through ReadAssetFile on a cache miss; with toMap false the result is returned without
	/// caching. A null load is not cached, so the next call tries again.
	/// </summary>
	public UnityEngine.Object GetAsset(string file, bool toMap = true){		
		if (string.IsNullOrEmpty(file)){
			return null;
		}
		if (!map.ContainsKey(file)){
			UnityEngine.Object tempData = ReadAssetFile.Load(file);
			if (tempData == null){
				return null;
			}
			if (!toMap)
				return tempData;
			map.Add(file, tempData);
			CreateFileNameMap(file, tempData);
		}
		return map[file];
	}

	/// <summary>
	/// Keys are bare file names, so two paths ending in the same name collide: the first entry
	/// stays and the second is logged.
	/// </summary>
	void AddAsset(string path, UnityEngine.Object asset, Dictionary<string, UnityEngine.Object> map){
		string key = Path.GetFileName(path);
		if (map.ContainsKey(key)){
			DebugFight.LogError("key : " + key + " is allready exist.");
		}
		else{
			map.Add(key, asset);
		}
	}

	void RemoveAsset(string path, Dictionary<string, UnityEngine.Object> map){
		string key = Path.GetFileName(path);
		map.Remove(key);
	}

	void CreateFileNameMap(string path, UnityEngine.Object asset){
		if (path.Contains("Sound/")){
			AddAsset(path, asset, SoundMap);
		}
		else if (path.Contains("SFX/") && !path.Contains("SFX/_Animation/")){
			AddAsset(path, asset, SFXMap);
		}
	}

	/// <summary>
	/// Looks up the bare-name cache first, then falls back to loading path plus file through the
	/// path-keyed GetAsset.
	/// </summary>
	UnityEngine.Object GetAsset(string file, Dictionary<string, UnityEngine.Object> map, string path){
		if (string.IsNullOrEmpty(file)){
			return null;
		}
		UnityEngine.Object obj;
		if (!map.TryGetValue(file, out obj)){
			obj = GetAsset(path + file);
			return obj;
		}
		return obj;
	}
	public UnityEngine.Object GetSFXAsset(string file, string path){
		return GetAsset(file, SFXMap, path);
	}

	/// <summary>
	/// Until the main controller reports loading complete, sounds are read straight through
	/// ReadAssetFile and are not cached.
	/// </summary>
	public UnityEngine.Object GetSoundAsset(string file, string path){
		if (TELRIRELMainController.Instance.isLoadingCompleted == false){
			return ReadAssetFile.Load(path + file);
		}
		else{
			return GetAsset(file, SoundMap, path);
		}
	}

	void CreateAndDestroy(string fileName, UnityEngine.Object asset){
		if (createNDestroyList.Contains(fileName))
			return;
		GameObject gameObject = null;
		// モデル類(BodyとかArmとかは親のfile名しか格納されていなくて判別困難であるため、判定には弾きたいアニメーションのファイルパスを使用)
		if (fileName.Contains("Model/") && !fileName.Contains("Model/animation/") && !fileName.Contains("Model/Animation/")){
			// Instantiate => アクティブ状態でInstance化しないとShader等取り込んでくれない
			// 別スレッドで行うと一部Shaderが参照されない
			gameObject = Instantiate(asset) as GameObject;
		}
		// エフェクト類
		else if (fileName.Contains("SFX/") && !fileName.Contains("SFX/_Animation/")){
			gameObject = Instantiate(asset) as GameObject;
		}
    //Lobbyラベンダー画面ラベンタービュー
		else if (fileName.Contains("UILocal/Prefabs/")) {
			gameObject = Instantiate(asset) as GameObject;
		}
        // マテリアルは明示的にfind must name starts "Material/"
        else if (fileName.Contains("Material/")){
			// A material gets a temporary GameObject with a MeshRenderer that uses it, and that
			// object is destroyed below.
			Material mat = asset as Material;
			if (mat != null){
				gameObject = new GameObject();
				MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
				meshRenderer.material = mat;
			}
		}
		createNDestroyList.Add(fileName);
		Destroy(gameObject);
	}

	/// <summary>
	/// For each file in lastRoom that currRoom lacks, removes it from the path cache and from the
	/// bare-name cache its path selects. Model files also release their pool entry by file name.
	/// </summary>
	public void UpdateMap(HashSet<string> lastRoom, HashSet<string> currRoom){
		foreach (string file in lastRoom){
			if (currRoom.Contains(file))
				continue;
			map.Remove(file);

			if (file.Contains("Sound/")){
				RemoveAsset(file, SoundMap);
			}
			else if (file.Contains("SFX/") && !file.Contains("SFX/_Animation/")){
				RemoveAsset(file, SFXMap);
			}
			else if (file.Contains("Model/") && !file.Contains("Model/animation/") && !file.Contains("Model/Animation/")){
				NewObjectPool<NPCController>.Instance.Release(Path.GetFileName(file));
			}
        }
	}

}
