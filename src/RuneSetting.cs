/*
 * Holds a monster ID and a conversion rate set in the inspector, both defaulting to zero.
 */
using UnityEngine;

public class RuneSetting : MonoBehaviour 
{
	public int monsterID = 0;
	public int conversionRate = 0;
}
