/*
 * Declares an empty abstract MonoBehaviour base that implements FGInterface_retired and adds no
 * members of its own.
 */
using UnityEngine;

public abstract class FGBaseInherit_retired : MonoBehaviour, FGInterface_retired
{
}
