/*
 * Pools effect instances per file name, so repeated effects reuse inactive GameObjects instead of
 * instantiating each time. GetPoolSFX reuses an inactive instance or creates one, parents it under
 * a collector object and plays it; AllocatePoolSFX creates inactive instances ahead of use.
 * StopOldForNew stops surplus playing instances of one file, and Clear destroys all but
 * player-owned ones. The references map ties pooled files to GameObjects, and RemoveReferences
 * destroys a file's pool once its last reference is removed. The singleton is created on first
 * access to Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class SFXPools : MonoBehaviour{
	private Dictionary<string, List<GameSFX>> m_SFXPool = new Dictionary<string, List<GameSFX>>();
	private Dictionary<string, HashSet<GameObject>> references = new Dictionary<string, HashSet<GameObject>>();

	/// <summary>
	/// Above this many instances of one file, newly created effects are marked to destroy
	/// themselves when they stop.
	/// </summary>
	private readonly int m_iMaxSFX = 15;
	/// <summary>
	/// Hard cap per file, applied only when GetPoolSFX is called with bAmountControll set.
	/// </summary>
	private readonly int m_iObjectLimit = 50;

	public int MaxShowSFX = 8;

	static SFXPools _pInstance = null;
	public static SFXPools Instance{
		get{
			if (_pInstance == null){
				GameObject SFXPoolInstance = new GameObject("SFXPool");
				_pInstance = SFXPoolInstance.AddComponent<SFXPools>();
			}
			return _pInstance;
		}
	}

	public int PoolObjectLimit{
		get{ return m_iObjectLimit; }
	}
	public int PoolSFXLimit{
		get{ return m_iMaxSFX; }
	}

	void OnDestroy(){
		m_SFXPool.Clear();
		MRelease.ClearAllObjectPoint(this);
	}

	/// <summary>
	/// Sets the play speed on every pooled instance, active or not, skipping destroyed entries.
	/// </summary>
	public void ChangeSFXSpeed(float fSpeed){
		
		foreach (List<GameSFX> SFXs in m_SFXPool.Values){
			foreach (GameSFX SFX in SFXs){
				if (SFX != null){
					SFX.PlaySpeed = fSpeed;
				}
			}
		}
	}

	/// <summary>
	/// Assigning transform.parent keeps the world pose, so local scale and position are saved and
	/// restored to keep the prefab's local values under the new parent.
	/// </summary>
	void parentToFolder(GameSFX pSFX, Transform parent){
		if (pSFX.transform.parent == parent)
			return;

		Vector3 scale = pSFX.transform.localScale;
		Vector3 position = pSFX.transform.localPosition;
		pSFX.transform.parent = parent;
		pSFX.transform.localScale = scale;
		pSFX.transform.localPosition = position;
    }

    /// <summary>
    /// Prefers the main controller's SFXCollecter; otherwise uses the scene's inactive-object
    /// holder if it exists, and otherwise leaves the parent unchanged.
    /// </summary>
    public void ParentToFolder(GameSFX pSFX) {

        if (TELRIRELMainController.Instance != null)
            parentToFolder(pSFX, TELRIRELMainController.Instance.SFXCollecter.transform);
        else
	        if (Scene3D.Scene3DInstance.InactivatedObjects != null)
	            parentToFolder(pSFX, Scene3D.Scene3DInstance.InactivatedObjects.transform);
	}

	/// <summary>
	/// 僅以「開始播放時間」來排序，是否有停止的必要
	/// </summary>
	public void StopOldForNew(string fileName, int count){
		// Keeps count - 1 active instances of fileName, so the effect about to be added brings the
		// total to count; the entries after those in tSortSFX are stopped. Example: count 3 with 5
		// playing stops entries 2, 3 and 4.
		if (count <= 0)
			return;
		if (string.IsNullOrEmpty(fileName))
			return;

		// 過多的特效要停止操作
		List<GameSFX> pGameSFXs;

		#region 挑出正在播放的，並進行按照 LifeTime 的排序 (遞增顯示)
		//========================================

		if (m_SFXPool.TryGetValue(fileName, out pGameSFXs)){
			// 挑出正在播放的
			for (int i = 0, iMax = pGameSFXs.Count; i < iMax; i++){
				if (pGameSFXs[i] == null)
					continue;
				if (pGameSFXs[i].gameObject.activeSelf == false)
					continue;

				// Insertion Sort 插入排序
				tSortSFX.Add(pGameSFXs[i]);

				// For each j from the end, swaps entry j with the nearest earlier entry that has a
				// larger LifeTime, at most one swap per j.
				for (int j = tSortSFX.Count - 1; j >= 0; j--){
					for (int k = j - 1; k >= 0; k--){
						if (tSortSFX[j].LifeTime < tSortSFX[k].LifeTime){
							GameSFX swapGameSFX = tSortSFX[k];
							tSortSFX[k] = tSortSFX[j];
							tSortSFX[j] = swapGameSFX;
							break;
						}
					}
				}
			}
		}

		#endregion

		// 按照壽命排序結果，削減過多的特效 (正在播放的已進行排序，自 1 增加)
		for (int i = count - 1; i < tSortSFX.Count; i++){
			tSortSFX[i].Stop();
		}
		// The list is a reused field, so it must be emptied before the next call.
		tSortSFX.Clear();
	}
    
	// 過多取消特效的判斷
	private List<GameSFX> tSortSFX = new List<GameSFX>();

	// 創建新的特效物件
	public GameSFX GetPoolSFX(string fileName, bool bAmountControll, string path = "SFX/BSC/"){
		GameSFX psfx = null;
		List<GameSFX> pGameSFXs = null;
		if (m_SFXPool.TryGetValue(fileName, out pGameSFXs)){
			for (int i = 0; i < pGameSFXs.Count; i++){
				if (pGameSFXs[i] != null){
					if (pGameSFXs[i].gameObject.activeSelf == false){
						if (FakeParentManager.Instance.Contains(pGameSFXs[i]) == false){
							psfx = pGameSFXs[i];
							break;
						}
					}
				}
				else{
					// Destroyed entries are pruned during the scan; i-- keeps the next element
					// from being skipped.
					pGameSFXs.RemoveAt(i);
					i--;
				}
			}
			if (psfx == null){
				if (!bAmountControll || pGameSFXs.Count < m_iObjectLimit){
					if (pGameSFXs.Count < m_iMaxSFX){
						psfx = _CreateGameSFX(fileName, path);
					}
					else{
						psfx = _CreateGameSFX(fileName, path);
						if (psfx != null)
							psfx.m_DestoryWhenStop = true;
					}
					if (psfx != null){
						pGameSFXs.Add(psfx);
					}
				}
			}
		}
		else{
			psfx = _CreateGameSFX(fileName, path);
			if (psfx != null){
				pGameSFXs = new List<GameSFX>();
				pGameSFXs.Add(psfx);
				m_SFXPool.Add(fileName, pGameSFXs);
			}
		}
		if (psfx != null){
			ParentToFolder(psfx);
			psfx.gameObject.SetActive(true);
			// Lobby effects play at normal speed; elsewhere they follow the pause controller's
			// time flow speed.
			if (LobbyMain.Instance != null){
				psfx.PlaySpeed = 1;
			}
			else{
				psfx.PlaySpeed = PauseController.Instance.TimeFlowSpeed;
			}

			psfx.Play();
		}
		return psfx;
	}

	/// <summary>
	/// Creates count inactive instances ahead of use, without the limits GetPoolSFX applies. Failed
	/// creations are skipped, so fewer instances may be added.
	/// </summary>
	public void AllocatePoolSFX(string fileName, int count, string path){
		GameSFX psfx = null;
		List<GameSFX> pGameSFXs = null;
		if (!m_SFXPool.TryGetValue(fileName, out pGameSFXs)){
			pGameSFXs = new List<GameSFX>();
			m_SFXPool.Add(fileName, pGameSFXs);
		}

		for (int i = 0; i < count; i++){
			psfx = _CreateGameSFX(fileName, path);
			if (psfx != null){
				psfx.gameObject.SetActive(false);
                ParentToFolder(psfx);
                pGameSFXs.Add(psfx);
			}
		}
	}

	/// <summary>
	/// Instances are named fileName, matching their pool key, and placed at
	/// CharMaker.vObjPopPositon with identity rotation. A prefab without GameSFX gets one, is
	/// initialised, and has every transform, inactive ones included, tagged SFX.
	/// </summary>
	private GameSFX _CreateGameSFX(string fileName, string path){
		GameSFX psfx = null;
		Object SFXOriginal = _GetOriginalSFXObject(fileName, path);
		if (SFXOriginal != null){
			GameObject gameObject = Instantiate(SFXOriginal, CharMaker.vObjPopPositon, Quaternion.AngleAxis(0f, Vector3.forward)) as GameObject;
			gameObject.gameObject.name = fileName;
			psfx = gameObject.GetComponent<GameSFX>();
			if (psfx == null){
				psfx = gameObject.AddComponent<GameSFX>();
				psfx.Init();
				_SetTag(gameObject, "SFX");
			}
			if (LobbyMain.Instance != null){
				ParticleSystem[] particles = psfx.GetParticles();
				if (particles != null){
					TELRIRELMainController.ToggleParticleEffect(particles);
				}
			}
		}
		return psfx;
	}

	/// <summary>
	/// In the lobby the prefab comes straight from Resources; elsewhere it comes from the scene
	/// loader's SFX cache, which falls back to loading path plus fileName.
	/// </summary>
	private Object _GetOriginalSFXObject(string fileName, string path){
		if (LobbyMain.Instance != null){

			return Resources.Load(path + fileName);
		}
		else{

			return Scene3D.Scene3DInstance.loader.GetSFXAsset(fileName, path);
		}
	}

	private void _SetTag(GameObject pObj, string sTag){
		Transform[] tsfm = pObj.GetComponentsInChildren<Transform>(true);
		foreach (Transform tran in tsfm){
			tran.tag = sTag;
		}
	}

	/// <summary>
	/// Only effects whose owner's controller is a Player survive Clear; null entries and effects
	/// without an owner or controller do not.
	/// </summary>
	bool Remain(GameSFX SFX){
		if (SFX == null)
			return false;
		if (SFX.Owner == null)
			return false;
		if (SFX.Owner.CharController == null)
			return false;
		if (SFX.Owner.CharController.eICtrlType != EICtrlType.Player)
			return false;
		return true;
	}

	/// <summary>
	/// Destroys every non-player effect and drops file keys whose lists end up empty. Keys are
	/// collected first because the dictionary cannot change while it is being enumerated.
	/// </summary>
	public void Clear(){
		List<string> oughtToRemove = new List<string>();
		foreach (KeyValuePair<string, List<GameSFX>> keyAndList in m_SFXPool){
			string key = keyAndList.Key;
			List<GameSFX> SFXs = keyAndList.Value;
			for (int i = 0; i < SFXs.Count; i++){
				GameSFX SFX = SFXs[i];
				if (!Remain(SFX)){
					SFXs.RemoveAt(i);
					i--;
					if (SFX == null) continue;
					SFX.Detach();
					Destroy(SFX.gameObject);
				}
			}
			if (SFXs.Count == 0){
				oughtToRemove.Add(key);
			}
		}
		foreach (string key in oughtToRemove){
			m_SFXPool.Remove(key);
		}
	}

	List<string> emptyList = new List<string>();
	/// <summary>
	/// Registers go as a user of fileName; the HashSet ignores a repeated go.
	/// </summary>
	public void AddReferences(string fileName, GameObject go){
		HashSet<GameObject> _gameObject;
		if (!references.TryGetValue(fileName, out _gameObject)){
			_gameObject = new HashSet<GameObject>();
			references.Add(fileName, _gameObject);
		}
		_gameObject.Add(go);
	}

	/// <summary>
	/// Removes go from every file's reference set. Each file whose set becomes empty has all its
	/// pooled instances detached and destroyed, and its pool entry removed.
	/// </summary>
	public void RemoveReferences(GameObject go){
		emptyList.Clear();
		foreach (KeyValuePair<string, HashSet<GameObject>> tupple in references){
			tupple.Value.Remove(go);
			if (tupple.Value.Count == 0){
				emptyList.Add(tupple.Key);
			}
		}
		foreach (string key in emptyList){
			List<GameSFX> list;
			if (m_SFXPool.TryGetValue(key, out list)){
				for (int i = list.Count - 1; i >= 0; i--){
					GameSFX SFX = list[i];
					list.RemoveAt(i);
					if (SFX == null) continue;
					SFX.Detach();
					Destroy(SFX.gameObject);
				}
				m_SFXPool.Remove(key);
			}
		}
	}
}
