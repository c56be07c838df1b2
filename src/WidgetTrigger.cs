/*
 * Starts widgets when a collider enters, stays in or leaves this trigger, as the three flags
 * allow. Trigger accepts the global main player object or any object in triggerChecks, begins each
 * listed widget that is not already running, and then runs triggerAction.
 */
using UnityEngine;
using System.Collections.Generic;

public class WidgetTrigger : MonoBehaviour
{
	#region Editor Instance Variables
	public bool onTriggerEnter = true;
	public bool onTriggerExit = false;
	public bool onTriggerStay = true;
	public Widget[] widgetsToTrigger;
	public ActionOnHelper triggerAction;
	public bool triggerOnce = false;
	public bool mainPlayerIsTrigger = true;
	public List<GameObject> triggerChecks = new List<GameObject>();
	#endregion

	void OnTriggerStay( Collider collider )
	{
		if( onTriggerStay )
			Trigger( collider );
	}
	
	void OnTriggerEnter( Collider collider )
	{
		if( onTriggerEnter )
			Trigger( collider );
	}
	
	void OnTriggerExit( Collider collider )
	{
		if( onTriggerExit )
			Trigger( collider );
	}
	
	public virtual void Trigger( Collider collider ) 
	{
		if( collider.gameObject == DBGameGlobal.Dictionary["MainPlayer"].gameObject || triggerChecks.Contains( collider.gameObject ) )
		{
			if( widgetsToTrigger.Length > 0 )
			{
				foreach( var item in widgetsToTrigger )
				{
					if( item == null )
						continue;
					if( !item.running )
						item.Begin();
				}
				// The action runs only when the widget list is non-empty, even if every entry was
				// null or already running.
				triggerAction.RunAction( gameObject, null ); 
			}
		}

		// With triggerOnce set, this object's collider is disabled after the first call from any
		// collider, matched or not.
		if( triggerOnce ) 
			this.collider.enabled = false;
	}
}
