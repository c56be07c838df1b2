/*
 * Declares an empty MonoBehaviour with no fields, methods or per-frame behaviour.
 */
using UnityEngine;

public class FGController_retired : MonoBehaviour
{
}
