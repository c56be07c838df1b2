/*
 * Holds a dungeon piece's grid size, position and spawn data, and runs its per-frame state. Awake
 * caches the sprite and, when WallType is LookAtName, infers the type from a trap component or the
 * object name. Load must run before any per-frame work. It stores the room and builds an ObjectID
 * from the quest ID, the round and a random number. It also gives any mesh collider its own mesh
 * copy and pins SortToBottom sprites at order -1200. After that, Update calls the overridable
 * OnUpdate, which depth-sorts the other sprites by height.
 */
using UnityEngine;
using System;
using System.Linq;

public class DungeonObject : MonoBehaviour, DungeonPiece
{
    public int SizeX = 1;
    public int SizeY = 1;
    public int SizeOffsetX;
    public int SizeOffsetY;
    public int SizeOffsetZ;
    public int PosX;
    public int PosY;
    public float Percentage = 1f;
    [HideInInspector]
    public float RunningPercentage = 0f;
    [HideInInspector]
    public bool Loaded;
    public bool Clipped;
    public bool Stackable = true;
    public bool SortToBottom = false;
    public DungeonWallType WallType;
    [HideInInspector]
    public DungeonRoom Room;
    [HideInInspector]
    public string ObjectID = string.Empty;
    [HideInInspector]
    public tk2dBaseSprite BaseSprite;

    void Awake()
    {
        BaseSprite = GetComponent<tk2dBaseSprite>();
        GetDungeonWallType();
    }

    /// <summary>
    /// Checks run in order, so the longer corner names come before Left, Right, Top and Bottom,
    /// which they also contain; for example "WallInnerTopLeft" stops at InnerTopLeft. The door
    /// exclusions let a name such as "LeftDoor" fall past Left to the LeftDoor branch, and a name
    /// that matches nothing keeps LookAtName.
    /// </summary>
    void GetDungeonWallType()
    {
        // A WallType set in the inspector is kept; only LookAtName is inferred from the object name.
        if (WallType == DungeonWallType.LookAtName)
        {
            // A DungeonTrap component wins over any name match.
            if (GetComponent<DungeonTrap>() != null)
                WallType = DungeonWallType.Trap;
            else if (name.Contains("InnerTopLeft"))
                WallType = DungeonWallType.InnerTopLeft;
            else if (name.Contains("InnerTopRight"))
                WallType = DungeonWallType.InnerTopRight;
            else if (name.Contains("InnerBottomRight"))
                WallType = DungeonWallType.InnerBottomRight;
            else if (name.Contains("InnerBottomLeft"))
                WallType = DungeonWallType.InnerBottomLeft;
            else if (name.Contains("OuterTopRight"))
                WallType = DungeonWallType.OuterTopRight;
            else if (name.Contains("OuterTopLeft"))
                WallType = DungeonWallType.OuterTopLeft;
            else if (name.Contains("OuterBottomLeft"))
                WallType = DungeonWallType.OuterBottomLeft;
            else if (name.Contains("OuterBottomRight"))
                WallType = DungeonWallType.OuterBottomRight;
            else if (name.Contains("Left") && !name.Contains("LeftDoor"))
                WallType = DungeonWallType.Left;
            else if (name.Contains("Right") && !name.Contains("RightDoor"))
                WallType = DungeonWallType.Right;
            else if (name.Contains("Top"))
                WallType = DungeonWallType.Top;
            else if (name.Contains("Bottom") && !name.Contains("BottomDoor"))
                WallType = DungeonWallType.Bottom;
            else if (name.Contains("Floor"))
                WallType = DungeonWallType.Floor;
            else if (name.Contains("SafetyPiece"))
                WallType = DungeonWallType.SafetyPiece;
            else if (name.Contains("LeftDoor"))
                WallType = DungeonWallType.LeftDoor;
            else if (name.Contains("RightDoor"))
                WallType = DungeonWallType.RightDoor;
            else if (name.Contains("UpDoor"))
                WallType = DungeonWallType.UpDoor;
            else if (name.Contains("BottomDoor"))
                WallType = DungeonWallType.BottomDoor;
            else if (name.Contains("Trap"))
                WallType = DungeonWallType.Trap;
            else if (name.Contains("Chest"))
                WallType = DungeonWallType.Chest;
            else if (name.Contains("BlackPiece"))
                WallType = DungeonWallType.BlackPiece;
            else if (name.Contains("Clutter"))
                WallType = DungeonWallType.Clutter;
        }
    }

    public virtual void Load(DungeonRoom Room)
    {
        Loaded = true;
        this.Room = Room;

        // Joins the quest ID, round and a random number with hyphens; the int overload of
        // Random.Range never returns int.MaxValue. DungeonTrap prefixes its saved trigger flag
        // with this ID.
        ObjectID = QuestLoader.CurrentQuestID.ToString();
        ObjectID += "-" + QuestLoader.CurrentQuest.CurrentRound.ToString();
        ObjectID += "-" + UnityEngine.Random.Range(0, int.MaxValue).ToString();

        MeshCollider Mesh = GetComponent<MeshCollider>();
        if (Mesh != null)
        {
            UnityEngine.Mesh NewMesh = Instantiate(Mesh.sharedMesh) as UnityEngine.Mesh; //Apparently using the same sharedMesh doesnt work, so we are using a unique new one.
            Mesh.sharedMesh = null;
            Mesh.sharedMesh = NewMesh;
        }

        // Repeats the Awake lookup in case BaseSprite is still null when Load is called.
        if (BaseSprite == null)
        {
            BaseSprite = GetComponent<tk2dBaseSprite>();
        }

        if (SortToBottom && BaseSprite != null)
        {
            // OnUpdate skips SortToBottom objects, so this fixed order stays for the object's
            // lifetime.
            BaseSprite.SortingOrder = -1200;
        }
    }

    void Update()
    {
        // Nothing per-frame happens until Loaded is set.
        if (Loaded)
        {
            OnUpdate();
        }
    }

    public virtual void OnUpdate()
    {
        if (!SortToBottom && BaseSprite != null)
        {
            // Order is minus ten times the world y, rounded: y = 3.46 gives -35 and y = -2 gives
            // 20, so lower pieces get larger orders; the comparison avoids reassigning an
            // unchanged value every frame.
            int NewDepth = -Mathf.RoundToInt(transform.position.y * 10);
            if (BaseSprite.SortingOrder != NewDepth)
            {
                BaseSprite.SortingOrder = NewDepth;
            }
        }
    }

    /// <summary>
    /// Size getters and the properties below read and write the serialized fields directly, with no
    /// range checks.
    /// </summary>
    public int GetSizeOffsetX()
    {
        return SizeOffsetX;
    }

    public int GetSizeOffsetY()
    {
        return SizeOffsetY;
    }

    public int GetSizeOffsetZ()
    {
        return SizeOffsetZ;
    }

    public int GetSizeX()
    {
        return SizeX;
    }

    public int GetSizeY()
    {
        return SizeY;
    }

    public int PosXProp
    {
        get { return PosX; }
        set { PosX = value; }
    }

    public int PosYProp
    {
        get { return PosY; }
        set { PosY = value; }
    }

    public float PercentageProp
    {
        get { return Percentage; }
        set { Percentage = value; }
    }

    public float RunningPercentageProp
    {
        get { return RunningPercentage; }
        set { RunningPercentage = value; }
    }

    public bool LoadedProp
    {
        get { return Loaded; }
        set { Loaded = value; }
    }

    public DungeonRoom RoomProp
    {
        get { return Room; }
        set { Room = value; }
    }

    public string ObjectIDProp
    {
        get { return ObjectID; }
        set { ObjectID = value; }
    }
}
