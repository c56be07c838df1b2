/*
 * Tracks which other nodes overlap this node's trigger and turns that into a Connected flag that
 * each owning parent reads. Trigger callbacks only edit ConnectedNodes. Update notices when the
 * list becomes empty or non-empty, flips Connected and asks every parent to re-check, so parents
 * see a change on the next Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllConnectionsMadeNode : MonoBehaviour
{
	public AllConnectionsMadeNode	NeedsSpecificNode;

	public bool						Connected;

	public bool						OneNodeAtATime;
	
	public List<AllConnectionsMadeParent> Parent = new List<AllConnectionsMadeParent>();
	public List<AllConnectionsMadeNode>	ConnectedNodes = new List<AllConnectionsMadeNode>();
	
	void Update()
	{
		if (Connected && ConnectedNodes.Count == 0)
		{
			Connected = false;
			CheckStatus();
		}
		
		if (!Connected && ConnectedNodes.Count > 0)
		{
			Connected = true;
			CheckStatus();
		}
	}
	
	void CheckStatus()
	{
		for (int i = 0; i < Parent.Count; ++i)
		{
			Parent[i].CheckStatus();
		}
	}
		
	/// <summary>
	/// True when the other node belongs to any parent this node belongs to, so nodes on the same
	/// piece never connect to each other.
	/// </summary>
	bool ContainsNode(AllConnectionsMadeNode Node)
	{
		for (int i = 0; i < Parent.Count; ++i)
		{
			if (Parent[i].ContainsNode(Node))
			{
				return true;
			}
		}
		return false;
	}
	
	void OnTriggerEnter(Collider other)
	{
		AllConnectionsMadeNode Node = other.gameObject.GetComponent< AllConnectionsMadeNode>();
		
		// In single-connection mode the contact is refused when this node already holds one, or
		// when the other node's first connection is some node other than this one.
		if (OneNodeAtATime)
		{
			if (ConnectedNodes.Count > 0 || (Node != null && Node.ConnectedNodes.Count > 0 && Node.ConnectedNodes[0] != this))
			{
				return;
			}
		}
	
		if (Node != null && !ContainsNode(Node))
		{
			// An unset NeedsSpecificNode accepts any node; otherwise only that exact node can
			// connect here.
			if (NeedsSpecificNode == null || NeedsSpecificNode == Node)
			{
				ConnectedNodes.Add(Node);
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		AllConnectionsMadeNode Node = other.gameObject.GetComponent< AllConnectionsMadeNode>();
		if (Node != null && ConnectedNodes.Contains(Node))
		{
			ConnectedNodes.Remove(Node);
		}
	}
}
