/*
 * Ends the minigame with a win once every connection parent reports that all its nodes are
 * connected. Awake points each parent back to this minigame, so a parent can call CheckStatus when
 * its state flips. Awake can also shuffle the listed pieces among their starting spots.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllConnectionsMadeMinigame : MiniGame
{
	public	AllConnectionsMadeParent[]		Connections;
	public	List<AllConnectionsMadeParent>	ShufflePieces	= new List<AllConnectionsMadeParent>();
	
	void Awake()
	{
		if (Connections.Length == 0 ){
			Connections = GetComponentsInChildren<AllConnectionsMadeParent>();
		}
		for (int i = 0; i < Connections.Length; ++i)
		{
			Connections[i].Minigame = this;
		}

		if (ShufflePieces.Count > 0)
		{
			// Pieces trade places. Positions are recorded in list order, the list is shuffled, and
			// the recorded positions are reassigned in the new order. So A, B, C at p0, p1, p2,
			// shuffled to C, A, B, puts C at p0, A at p1 and B at p2.
			Vector3[] localPositions = new Vector3[ShufflePieces.Count];
			for (int i = 0; i < ShufflePieces.Count; ++i)
			{
				localPositions[i] = ShufflePieces[i].transform.localPosition;
			}
			
			ShufflePieces = Utils.ShuffleList(ShufflePieces);
			
			for (int i = 0; i < ShufflePieces.Count; ++i)
			{
				ShufflePieces[i].transform.localPosition = localPositions[i];
			}
		}
	}
	
	
	public override void Reset()
	{
		for (int i = 0; i < Connections.Length; ++i)
		{
			Connections[i].Reset();
		}
		
		base.Reset();
	}
	
	public virtual void CheckStatus()
	{
		// Calls are ignored while another minigame is current or after a win, so late parent
		// notifications do nothing.
		if (CurrentGameData.instance.m_CurrentMiniGame != this || Complete == true)
		{
			return;
		}
		
		for (int i = 0; i < Connections.Length; ++i)
		{
			if (!Connections[i].AllConnected)
			{
				return;
			}
		}
		
		Win();
	}
}
