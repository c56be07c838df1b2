// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteDefinition.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
    public string name = string.Empty;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
    public string dataGuid = string.Empty;

    // An unknown name gives 0, the first sprite; callers treat 0 as no match.
    public int GetSpriteIdByName(string name)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
        {
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
            {
                return i;
            }
        }
        return 0;
    }
}
