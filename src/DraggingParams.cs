using UnityEngine;

/// <summary>
/// this class is a data structured used to pass information about objects dropped in the head bubble
/// so that when the drop is detected in the dialog system (it waits for this), it can do stuff accordingly
/// </summary>
public class DraggingParams
{
    /// <summary>
    /// Instantiates a new instance of Dragging params.
    /// </summary>
    /// <param name="drag">Drag.</param>
    /// <param name="drop">Drop.</param>
    /// <param name="newState">New state.</param>
    public DraggingParams(GameObject drag, GameObject drop, States_t newState)
    {
        // A drop starts unlocked; whoever handles the drop sets this if the object should stay
        // locked.
        lockedAfterDrop = false;
        dropStateChange = newState;
        dragObject = drag;		
        droppedOn = drop;
    }

    public GameObject dragObject; 
	
    public GameObject droppedOn; 
	
    public States_t dropStateChange; 
	
    public bool lockedAfterDrop;

    /// <summary>
    /// Defaults to true, so a drop succeeds unless the receiver explicitly marks it as failed.
    /// </summary>
    public bool bSucceedDrop = true; //you can set the object to fail and it will be infinitable in the chat box
}
