/*
 * Lazily creates a GameObject carrying this component the first time Instance is read, and clears
 * the cached reference on destroy so the next read builds a new one.
 */
using UnityEngine;

public class LocalizationBehavior : MonoBehaviour
{
	
	private static LocalizationBehavior _instance = null;

	public static LocalizationBehavior Instance {
		get {
			if(_instance == null)
			{
				_instance = new GameObject("LocalizationBehavior",
                        typeof(LocalizationBehavior)).GetComponent<LocalizationBehavior>();
			} 
			return _instance;
		}
	}

	void OnDestroy() {
		_instance = null;
	}
}
