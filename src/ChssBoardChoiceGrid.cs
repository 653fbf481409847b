/*
 * Holds five hero-choice slot references set in the inspector and has no behaviour of its own.
 */
using UnityEngine;
using MiniJSON;
/// <summary>
/// 英雄選擇
/// </summary>
public class ChssBoardChoiceGrid : MonoBehaviour 
{
	public ChessBoardChoiceSlot slot1;
	public ChessBoardChoiceSlot slot2;
	public ChessBoardChoiceSlot slot3;
	public ChessBoardChoiceSlot slot4;
	public ChessBoardChoiceSlot slot5;
	
}
