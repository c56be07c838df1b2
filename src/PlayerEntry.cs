/*
 * A panel for one player slot: it shows a name, shrinking the text to fit MaxWidth, and switches
 * two renderers between selected, unfocused and empty looks.
 */
using UnityEngine;

/// <summary>
/// A Player Entry is the Box or Panel Holding the Entry
/// This defines the selection of the player and its rendering
/// </summary>
public class PlayerEntry : HotSpot
{
    public float MaxWidth = 0f;
    public tk2dTextMesh TextObj;
    public Renderer HighlightObj;
    public Renderer UnfocusedObj;

    public virtual void ChangeText(string newText)
    {
        this.TextObj.text = newText;
        this.TextObj.Commit();
        // Scale is reset first so a shrink applied to earlier text does not carry over to the new
        // text.
        this.TextObj.transform.localScale = Vector3.one;
        if (this.MaxWidth > 0f)
        {
            int shrinkStep = 0;
            // Each pass applies 1 - 0.05 * step, starting at step 0 with no change, so at most 20
            // passes reach a scale of 0.05; text 1.2 times MaxWidth stops at scale 0.8.
            while (shrinkStep < 20 && this.TextObj.renderer.bounds.size.x > this.MaxWidth)
            {
                this.TextObj.transform.localScale = Vector3.one * (1 - shrinkStep * 0.05f);
                shrinkStep++;
            }
        }
    }

    public virtual void Select()
    {
        if (HighlightObj != null)
        {
            HighlightObj.enabled = true;
        }
        if (UnfocusedObj != null)
            UnfocusedObj.enabled = false;
    }

    public virtual void Unfocus()
    {
        if (HighlightObj != null)
        {
            HighlightObj.enabled = false;
        }
        if (UnfocusedObj != null)
            UnfocusedObj.enabled = true;
    }

    public virtual void Empty()
    {
        if (HighlightObj != null)
        {
            HighlightObj.enabled = false;
        }
        if (UnfocusedObj != null)
            UnfocusedObj.enabled = false;
    }
}
