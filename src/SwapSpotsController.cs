/*
 * Swaps the positions of two selected nodes when the second lies in an allowed straight direction
 * from the first. Start gives every child node a reference back to this controller. Evaluate
 * compares the pending selection in CurrentEvaluation with a new node, swaps them if EvaluateNode
 * succeeds, and clears both selections.
 */
using UnityEngine;

public class SwapSpotsController : MonoBehaviour
{
	public	SwapSpotsNode[]			Nodes;
	public	AudioClip				SwapSound;
	public	SwapSpotsNode			CurrentEvaluation;
	public	ValidEvaluationAngle[] 	ValidEvaluationAngles = new ValidEvaluationAngle[]
	{
		new ValidEvaluationAngle(0.0f),
		new ValidEvaluationAngle(90.0f),
		new ValidEvaluationAngle(180.0f),
		new ValidEvaluationAngle(270.0f),
	};
	
	public float					AngleTolerance = 5.0f; //in degrees
	
	void Start()
	{
		Nodes = GetComponentsInChildren<SwapSpotsNode>();
		for (int i = 0; i < Nodes.Length; ++i)
		{
			Nodes[i].Controller = this;
		}
	}
	
	/// <summary>
	/// Requires CurrentEvaluation to be set before the call.
	/// </summary>
	public void Evaluate(SwapSpotsNode OtherEvaluation)
	{
		if (EvaluateNode(OtherEvaluation))
		{
			OtherEvaluation.SwapSpots(CurrentEvaluation);
			CurrentEvaluation.SwapSpots(OtherEvaluation);

		}
		// Either way both selections are cleared.
		OtherEvaluation.Activated = false;
		CurrentEvaluation.Activated = false;
		CurrentEvaluation = null;
	}
	
	public bool EvaluateNode(SwapSpotsNode OtherEvaluation)
	{
		for (int i = 0; i < ValidEvaluationAngles.Length; ++i)
		{
			ValidEvaluationAngle Angle = ValidEvaluationAngles[i];
		
			RaycastHit hit;
			// Rays start at the first node and are cast along each listed direction in turn, with
			// a length that the direction works out from that node's collider.
			Ray ray = new Ray(CurrentEvaluation.transform.position, Angle.Vector);
			// The first thing hit along an allowed direction must be the other node.
			if (Physics.Raycast(ray, out hit, Angle.Distance(CurrentEvaluation.collider)) && hit.collider.GetComponent<SwapSpotsNode>() == OtherEvaluation)
			{
				return true;
			}
		}
		return false;
	}
}
