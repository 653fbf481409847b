/*
 * A base data provider whose getData returns null unless a subclass overrides it.
 */
using UnityEngine;

public class UIDataProvider : MonoBehaviour, IDataProvider
{
	public virtual object[] getData(params object[] parameters)
	{
		return null;
	}
}
