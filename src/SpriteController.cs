/*
 * Wraps the object's tk2d sprite so sprite changes can be saved in per-chapter GameSave data under
 * keys prefixed by objGUID, and restored in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class SpriteController : MonoBehaviour {

    tk2dBaseSprite sprite; 

    public string objGUID = System.Guid.NewGuid().ToString();
    public bool persist = true;

    
    void Awake () 
    {
        sprite = GetComponent<tk2dBaseSprite>();
        RetrieveSprite();
	}

    public void SwitchSprite(tk2dSpriteCollectionData Collection, int spriteID)
    {
        sprite.SetSprite(Collection,spriteID);

        // When persist is off, the change is not saved and Awake will not restore it.
        if (persist)
        {
            GameSave.SetChapterInt(objGUID + "SpriteID", spriteID);
            GameSave.SetChapterString(objGUID + "SpriteGUID", Collection.dataGuid);
        }
    }

    public void RetrieveSprite()
    {
        // A value of -1 marks that nothing was saved, which leaves the sprite as authored.
        int spriteID = GameSave.GetChapterInt(objGUID + "SpriteID", -1);

        if (spriteID >= 0)
        {
            // The stored collection guid is read back; one that cannot be loaded keeps the current
            // collection.
            tk2dSpriteCollectionData Collection = tk2dSystem.LoadResourceByGUID<tk2dSpriteCollectionData>(GameSave.GetChapterString(objGUID + "SpriteGUID", string.Empty));
            sprite.SetSprite((Collection != null) ? Collection : sprite.Collection, spriteID);
        }
    }

    public tk2dBaseSprite GetSprite()
    {
        return sprite;
    }
}
