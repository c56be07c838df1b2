using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Forwards enter and exit events from any collider to every listener by SendMessage.
/// </summary>
public class DungeonTrigger : MonoBehaviour
{
    public List<GameObject> ListenerObjects = new List<GameObject>();

    public void AddTrigger(GameObject Object)
    {
        ListenerObjects.Add(Object);
    }

    void OnTriggerEnter(Collider other)
    {
        foreach (GameObject Object in ListenerObjects)
            Object.SendMessage("DungeonTriggerEnter");
    }

    void OnTriggerExit(Collider other)
    {
        foreach (GameObject Object in ListenerObjects)
            Object.SendMessage("DungeonTriggerExit", SendMessageOptions.DontRequireReceiver);
    }
}
