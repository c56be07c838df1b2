/*
 * A clickable item in a hidden-object round: clicks go to its Game, which alone decides whether it
 * counts as found, and the game then calls Animate for the pickup effect. Start stores the
 * transform so Restore can put back an item the game returns after a spam penalty. The pickup
 * plays in order: sprite swap, optional particles, a move toward the camera with a stall, an
 * optional flight to the pickup point, a fade, then the object is deactivated.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HiddenObjects : HotSpot 
{
    public string GUID = System.Guid.NewGuid().ToString();
    public string Name = string.Empty;
    public ParticleSystem ParticleOverride;
    public bool SortToTheTop;

    /// <summary>
    /// Set by HiddenObjectGame.SetupHiddenObject; null means no round owns this item.
    /// </summary>
    [HideInInspector]
    public HiddenObjectGame Game;

    [HideInInspector]
    public GameObject Strikethrough;

    /// <summary>
    /// True while the item is still to be found; the game saves it per item.
    /// </summary>
    [HideInInspector]
    public bool Active;

    /// <summary>
    /// Set by the game while the item's name has a text slot; only then can it be found.
    /// </summary>
    public bool InText = false;

    [HideInInspector]
    public tk2dSprite Sprite;

    [HideInInspector]
    public Vector3 OriginalPosition = Vector3.zero;

    [HideInInspector]
    public Quaternion OriginalRotation = Quaternion.identity;

    [HideInInspector]
    public Vector3 OriginalScale = Vector3.zero;
    
    /// <summary>
    /// Falls back to the GameObject's name and keeps it in Name when Name is empty.
    /// </summary>
    public string LocalizedName
    {
        get
        {
			if( Name == string.Empty )
			{
				Name = name;
			}
            return Name;
        }
    }

    void OnEnable()
    {
        if ( Name == string.Empty )
        {
            Name = LocalizedName;
        }
    }

    public void Start()
    {
        // Save away my original position because I'll be messing around with it later
        OriginalPosition = transform.position;
        OriginalRotation = transform.rotation;
        OriginalScale = transform.localScale;

        // If no round has set this item up by now, it can't be clicked.
        if (Game == null)
        {
            collider.enabled = false;
        }

        Sprite = GetComponent<tk2dSprite>();
    }
    
    public override bool InitialClickAction(FGEvent message)
    {
        if (Game != null)
        {
            Game.Click(this);
        }
        
        // Returns true whether or not the game accepts the click.
        return true;
    }
    
    public void Restore()
    {
        transform.position = OriginalPosition;
        transform.rotation = OriginalRotation;
        transform.localScale = OriginalScale;
    }
    
    /// <summary>
    /// The game waits this long after a find before checking for a win.
    /// </summary>
    public virtual float AnimationDuration
    {
        get
        {
            return 1;
        }
    }

    public virtual void Animate()
    {
        StartCoroutine( AnimateRoutine() );
    }
    
    public virtual IEnumerator AnimateRoutine()
    {
        SwitchSprite();

        // Falls back to the round's particles and keeps them in this field for later pickups.
        if ( ParticleOverride == null )
        {
            ParticleOverride = Game.ParticleOverride;
        }

        if ( ParticleOverride != null )
        {
            ParticleSystem Particles = Instantiate(ParticleOverride) as ParticleSystem;
            Particles.transform.parent = transform;
            // Placed one unit along -z from the item and destroyed once its duration has passed.
            Particles.transform.localPosition = -1 * Vector3.forward;
            Destroy(Particles.gameObject, Particles.duration);
        }
        
        yield return StartCoroutine( AnimateDelay() );

        if (DBGameGlobal.HiddenObjectSettings.PickupAnimateToPosition != null)
        {
            yield return StartCoroutine(AnimateToPosition(DBGameGlobal.HiddenObjectSettings.PickupAnimateToPosition.position));
        }

        yield return StartCoroutine( Fade() );
        
        gameObject.SetActive(false);
    }

    void SwitchSprite()
    {
        if (Sprite != null)
        {
            string current_name = Sprite.GetCurrentSpriteDef().name;

            // Example: a sprite named key/0 switches to key/1 when that sprite exists with an id
            // above zero.
            if (current_name.EndsWith("/0"))
            {
                int id = Sprite.Collection.GetSpriteIdByName( current_name.Replace("/0", "/1") );

                if (id > 0)
                {
                    Sprite.spriteId = id;
                }
            }
        }
    }

    public IEnumerator AnimateDelay()
    {
        // Move closer to the player
        transform.position = Utils.GetObjectToCameraPosition(transform, CameraControls.main, CameraControls.uiCamera);

        // Give them a chance to see which object was found
        if ( DBGameGlobal.HiddenObjectSettings.StallTime > 0 )
        {
            // Scales by ScaleFactorOnStall over StallTime; skipped when StallTime is zero or less.
            yield return StartCoroutine(Go.to(transform, DBGameGlobal.HiddenObjectSettings.StallTime, 
                new GoTweenConfig().scale(transform.localScale * DBGameGlobal.HiddenObjectSettings.ScaleFactorOnStall, false )
                .setEaseType(GoEaseType.CubicOut) ).waitForCompletion() );
        }
    }

    public IEnumerator AnimateToPosition( Vector3 Position )
    {
        // Animate to the text
        yield return StartCoroutine(Go.to(transform, DBGameGlobal.HiddenObjectSettings.AnimationTime,
                new GoTweenConfig().position(Position, false)
                .setEaseType(GoEaseType.CubicInOut)).waitForCompletion());
    }

    public IEnumerator Fade()
    {
        // Fade out
        yield return StartCoroutine(Go.to(transform, 0.25f, new GoTweenConfig().materialColor(Color.clear)).waitForCompletion());
    }

}
