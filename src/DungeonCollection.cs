/*
 * Gathers the DungeonObjects of a tileset collection and groups them by DungeonWallType for random
 * picking. Load merges active children, the Include list and, when a UsesGenericCollection child
 * exists, the walls of the parent's GenericCollection, loading that collection first if needed. Up
 * and down stair doors are kept aside and every other object goes into Walls. Each type's own
 * objects get their PercentageProp weights normalised to sum to 1, while shared ones keep theirs.
 * GetWall returns a uniformly random member of a type's list.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonCollection : MonoBehaviour
{
    public float Percentage;
    public DungeonObject[] Include;


    public Dictionary<DungeonWallType, List<DungeonObject>> Dictionary = new Dictionary<DungeonWallType, List<DungeonObject>>();
    [HideInInspector] public List<DungeonObject> Walls;
    /// <summary>
    /// Guards against loading twice, since Load can be started by Awake or by another collection
    /// that shares this one.
    /// </summary>
    [HideInInspector] public bool Loaded;


    [HideInInspector] public DungeonDoor StairsGoingUp;
    [HideInInspector] public DungeonDoor StairsGoingDown;
    
    private void Awake()
    {
        if (!Loaded)
        {
            Load();
        }
    }

    void Load()
    {
        List<DungeonObject> ChildrenObjs = new List<DungeonObject>(GetComponentsInChildren<DungeonObject>(false));
        ChildrenObjs.AddRange(Include);
        List<DungeonObject> Shared = new List<DungeonObject>();

        // The marker is looked up under this object's own path name, and the generic collection
        // under the parent's.
        if(GameObject.Find(Utils.GetNameGUID(gameObject) + "/UsesGenericCollection") != null)
        {
            GameObject GenericCollection = GameObject.Find(Utils.GetNameGUID(transform.parent.gameObject) + "/GenericCollection");
            if(GenericCollection != null)
            {
                DungeonCollection GenericCollectionData = GenericCollection.GetComponent<DungeonCollection>();
                if(GenericCollectionData != null)
                {
                    if (!GenericCollectionData.Loaded)
                    {
                        GenericCollectionData.Load();
                    }
                    Shared = GenericCollectionData.Walls;
                    ChildrenObjs.AddRange(Shared);
                }
            }
        }

        for (int i = 0; i < ChildrenObjs.Count; i++)
        {
            bool IsDoor = false;
            // A door of any other type falls through and is added to Walls like ordinary pieces.
            DungeonDoor Door = ChildrenObjs[i].GetComponent<DungeonDoor>();
            if (Door != null)
            {
                if (Door.Type == DungeonDoor.DoorType.GoesDownstairs)
                {
                    StairsGoingDown = Door;
                    IsDoor = true;
                }
                if (Door.Type == DungeonDoor.DoorType.GoesUpstairs)
                {
                    StairsGoingUp = Door;
                    IsDoor = true;
                }
            }

            if(!IsDoor)
            {
                DungeonObject Obj = ChildrenObjs[i].GetComponent<DungeonObject>();
                if (Obj != null)
                {
                    Walls.Add(Obj);
                }
            }
        }

        // Every enum value gets an entry, possibly an empty list, so GetWalls returns null only
        // for values outside the enum.
        foreach (DungeonWallType Type in System.Enum.GetValues(typeof(DungeonWallType)))
        {
            List<DungeonObject> TypeList = new List<DungeonObject>();
            for (int i = 0; i < Walls.Count; i++)
            {
                if (Walls[i].WallType == Type)
                {
                    TypeList.Add(Walls[i]);
                }
            }

            float PercentageSum = 0.0f;
            for (int i = 0; i < TypeList.Count; i++)
            {
                // The generic collection's walls keep the weights it normalised.
                if (Shared.Contains(TypeList[i]))
                {
                    continue;
                }
                // Zero or negative weights count as 1, so weights 0, 2, 2 become 1, 2, 2 and then
                // 0.2, 0.4, 0.4.
                if (TypeList[i].PercentageProp <= 0.0f)
                {
                    TypeList[i].PercentageProp = 1.0f;
                }
                PercentageSum += TypeList[i].PercentageProp;
            }
            for (int i = 0; i < TypeList.Count; i++)
            {
                if (!Shared.Contains(TypeList[i]))
                {
                    TypeList[i].PercentageProp = TypeList[i].PercentageProp / PercentageSum;
                }
            }

            Dictionary.Add(Type, TypeList);
        }

        Loaded = true;
    }

    public List<DungeonObject> GetWalls(DungeonWallType Type)
    {
        if (Dictionary.ContainsKey(Type))
        {
            return Dictionary[Type];
        }

        return null;
    }

    public DungeonObject GetWall(DungeonWallType Type)
    {
        List<DungeonObject> Pieces = GetWalls(Type);
        return Pieces[Random.Range(0, Pieces.Count)];
    }
}
