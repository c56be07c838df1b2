using UnityEngine;

/// <summary>
/// The root of a loaded floor. Load builds it (through the floor's builder, when it has one) and
/// then tells the pieces that wait for it.
/// </summary>
public class DBTerrain : MonoBehaviour
{
    public static DBTerrain CurrentTerrain;
    public static DBTerrainBuilder CurrentBuilder;

    public event OnVoidDelegate OnLoad;

    void Awake()
    {
        CurrentTerrain = this;
    }

    void OnDestroy()
    {
        if (CurrentTerrain == this)
        {
            CurrentTerrain = null;
        }
    }

    public virtual void Load()
    {
        if (CurrentBuilder != null)
        {
            CurrentBuilder.Build();
        }
        if (OnLoad != null)
        {
            OnLoad();
        }
    }
}
