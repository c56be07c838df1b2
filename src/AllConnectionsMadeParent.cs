/*
 * Groups nodes into one connectable piece and reports to its minigame when the whole piece becomes
 * connected or disconnected. Each node's Update calls CheckStatus. CheckStatus fires OnConnect or
 * OnDisconnect only when AllConnected changes, then asks the minigame to test for a win unless
 * ManualGameCheck is set.
 */
using UnityEngine;

public class AllConnectionsMadeParent : MonoBehaviour
{
	public AllConnectionsMadeMinigame Minigame;

	public AllConnectionsMadeNode[]	Nodes;

	public bool	AllConnected;
	
	public bool ManualGameCheck;

	public ActionOnHelper	OnConnect;
	public ActionOnHelper	OnDisconnect;

	private Vector3 OrigPos;
	private Quaternion OrigRot;
	
	void Awake()
	{
		// Falls back to child nodes, which includes a node on this object itself, then to a lone
		// GetComponent.
		if (Nodes.Length == 0)
		{
			Nodes = GetComponentsInChildren<AllConnectionsMadeNode>();
		}
		if (Nodes.Length == 0)
		{
			Nodes = new AllConnectionsMadeNode[]{GetComponent<AllConnectionsMadeNode>()};
		}
		
		for (int i = 0; i < Nodes.Length; ++i)
		{
			// A node can be shared by several parents, and each of them is re-checked when it
			// changes.
			Nodes[i].Parent.Add(this);
		}
	}
	
	void Start()
	{
		OrigPos = transform.localPosition;
		OrigRot = transform.localRotation;
	}

	public void CheckStatus()
	{
		for (int i = 0; i < Nodes.Length; ++i)
		{
			if (Nodes[i].Connected == false)
			{
				// OnDisconnected runs before AllConnected is cleared, so an override still sees
				// true here; OnConnected below likewise still sees false.
				if (AllConnected)
				{
					OnDisconnected();
					AllConnected = false;
					if (!ManualGameCheck)
					{
						Minigame.CheckStatus();
					}
				}
				
				return;
			}	
		}
		
		if (AllConnected == false)
		{
			OnConnected();
			AllConnected = true;
			if (!ManualGameCheck)
			{
				Minigame.CheckStatus();
			}
		}
	}
	
	public bool ContainsNode(AllConnectionsMadeNode Node)
	{
		for (int i = 0; i < Nodes.Length; ++i)
		{
			if (Nodes[i] == Node)
			{
				return true;
			}
		}
		return false;
	}
	
	public virtual void OnConnected()
	{
		OnConnect.RunAction(gameObject);
	}
	
	public virtual void OnDisconnected()
	{
		OnDisconnect.RunAction(gameObject);
	}
	
	public virtual void Reset()
	{
		transform.localPosition = OrigPos;
		transform.localRotation = OrigRot;
	}
}
