using UnityEngine;

/// <summary>
/// Swaps the tk2d sprite and, when persist is set, keeps the choice in the chapter save.
/// </summary>
[RequireComponent(typeof(tk2dBaseSprite))]
public class SpriteController : MonoBehaviour {

    tk2dBaseSprite sprite; 

    /// <summary>
    /// The save keys are built from this id, so changing it loses any stored sprite.
    /// </summary>
    public string objGUID = System.Guid.NewGuid().ToString();
    public bool persist = true;

    
    void Awake () 
    {
        sprite = GetComponent<tk2dSprite>();
        RetrieveSprite();
	}

    public void SwitchSprite(tk2dSpriteCollectionData Collection, int spriteID)
    {
        sprite.SetSprite(Collection,spriteID);

        if (persist)
        {
            GameSave.SetChapterInt(objGUID + "SpriteID", spriteID);
            GameSave.SetChapterString(objGUID + "SpriteGUID", Collection.dataGuid);
        }
    }

    public void RetrieveSprite()
    {
        int spriteID = GameSave.GetChapterInt(objGUID + "SpriteID", -1);

        if (spriteID >= 0)
        {
            // Only the id is restored; the stored collection guid is not read back here.
            sprite.spriteId = spriteID;
        }
    }

    public tk2dBaseSprite GetSprite()
    {
        return sprite;
    }
}
