using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Relays each trigger enter and exit, from any collider, to every registered listener through
/// Unity messages.
/// </summary>
public class DungeonTrigger : MonoBehaviour
{
    public List<GameObject> ListenerObjects = new List<GameObject>();

    public void AddTrigger(GameObject Listener)
    {
        ListenerObjects.Add(Listener);
    }

    void OnTriggerEnter(Collider other)
    {
        // Enter requires a receiver on each listener; exit does not.
        foreach (GameObject Listener in ListenerObjects)
            Listener.SendMessage("DungeonTriggerEnter");
    }

    void OnTriggerExit(Collider other)
    {
        foreach (GameObject Listener in ListenerObjects)
            Listener.SendMessage("DungeonTriggerExit", SendMessageOptions.DontRequireReceiver);
    }
}
