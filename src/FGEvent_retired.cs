/*
 * Declares an empty class that derives from UnityEngine.Object and has no members of its own.
 */
using UnityEngine;

public class FGEvent_retired : Object
{
}
