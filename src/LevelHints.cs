using UnityEngine;

/// <summary>
/// Empty component, used as the parameter type of FocusHints.ShowHint.
/// </summary>
public class LevelHints : MonoBehaviour
{
}
