/*
 * Serializable prize entry whose realCount sets its draw weight; MiniGamePiece.Start fills the
 * hidden fields.
 */
using UnityEngine;

[System.Serializable]
	public class MiniGamePieceData
{
	public MiniGamePieceType type;
	public int amount;
	public AudioType audioType;
	[HideInInspector]
	public GameObject particleGO;
	public int count;
	public int realCount;
	[HideInInspector]
	public float waitDuration = 4;
}
