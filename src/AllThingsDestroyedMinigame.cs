/*
 * Wins once every listed evaluation node counts as gone under the chosen check method, polling
 * each frame while the minigame is active. Node transforms are captured on enable so Reset can
 * reactivate and restore them. An empty list wins on the first check.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllThingsDestroyedMinigame : MiniGame
{
	public enum AllThingsDestroyedCheckMethod
	{
		Destroyed,
		Inactive,
		Callback,
	}
	
	public	List<GameObject>				EvaluationNodes		= new List<GameObject>();
	
	public AllThingsDestroyedCheckMethod	CheckMethod;
	
		
	private List<Vector3>					OrigPos				= new List<Vector3>();
	private List<Quaternion>				OrigRot				= new List<Quaternion>();
	
	public override void BaseOnEnable()
	{
		for (int i = 0; i < EvaluationNodes.Count; ++i)
		{
			// Appends on every enable, so after a re-enable the first Count entries still hold the
			// first captured values, and those are what Reset reads by index.
			OrigPos.Add(EvaluationNodes[i].transform.localPosition);
			OrigRot.Add(EvaluationNodes[i].transform.localRotation);
		}
		
		base.BaseOnEnable();
	}
	
	public override void Reset()
	{
		for (int i = 0; i < EvaluationNodes.Count; ++i)
		{
			if (!EvaluationNodes[i])
			{
				continue;
			}
			EvaluationNodes[i].SetActive(true);
			EvaluationNodes[i].transform.localPosition = OrigPos[i];
			EvaluationNodes[i].transform.localRotation = OrigRot[i];
		}
		
		base.Reset();
	}
	
	public override void UpdateMiniGame()
	{
		CheckWin();
	}
	
	public void CheckWin()
	{
		if (EvaluationNodes.Count > 0)
		{
			for (int i = 0; i < EvaluationNodes.Count; ++i)
			{
				// Unity's object test treats destroyed nodes as false, so in Destroyed mode any
				// surviving node blocks the win.
				if (EvaluationNodes[i])
				{
					if (CheckMethod == AllThingsDestroyedMinigame.AllThingsDestroyedCheckMethod.Destroyed)
					{
						return;
					}
					else if (CheckMethod == AllThingsDestroyedMinigame.AllThingsDestroyedCheckMethod.Inactive)
					{
						// A node still remains while its own active flag is set, even under an
						// inactive parent.
						if (EvaluationNodes[i].activeInHierarchy || EvaluationNodes[i].activeSelf)
						{
							return;
						}
					}
					else if (CheckMethod == AllThingsDestroyedMinigame.AllThingsDestroyedCheckMethod.Callback)
					{
						if (CheckIfActive(EvaluationNodes[i]))
						{
							return;
						}
					}
				}
			}
		}
		
		Win();
	}
	
	
	/// <summary>
	/// Callback mode wins only when this returns false for every node. This base version always
	/// returns false, so Callback wins at once unless it is overridden.
	/// </summary>
	public virtual bool CheckIfActive(GameObject EvaluationNode)
	{
		return false;
	}
}
