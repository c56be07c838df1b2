/*
 * A clickable hotspot holding one game mode; selecting or deselecting it only shows or hides its
 * highlight renderer.
 */
using UnityEngine;

public class GameModeEntry : HotSpot
{
    public GameMode Mode;
    public Renderer HighlightObj;

    public virtual void Select()
    {
        HighlightObj.enabled = true;
    }
    
    public virtual void Deselect()
    {
        HighlightObj.enabled = false;
    }
}
