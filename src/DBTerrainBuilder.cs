/*
 * Generates a floor in one Build call. A random walk picks a chain of adjacent grid cells, each
 * cell gets a room, consecutive rooms are joined by corridors, and every marked tile is then
 * instantiated from the collection. Map, MapOrder and MapRoom form the tile plan that MarkRoom and
 * Connect fill and Build reads back in marking order. After the tiles come the stairs, the hero's
 * start tiles, then clutter, chests, traps and enemies per room, with each DungeonRoom's taken
 * tiles keeping pieces apart. Awake registers the builder as DBTerrain.CurrentBuilder, which
 * DBTerrain.Load calls.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds a floor from the current random seed: a chain of rooms on a grid of cells joined by
/// corridors, their walls, corners, floors and doors from the collection, the stairs, clutter,
/// chests, traps and enemies, and places the hero at the entrance or the exit. The same seed gives
/// the same floor, with the same piece IDs.
/// </summary>
public class DBTerrainBuilder : MonoBehaviour
{
    public static float TileSize = 1f;

    public DungeonCollection Collection;
    public Transform OtherParent;
    public DungeonEnemy[] Enemies = new DungeonEnemy[0];

    public int MinRooms = 3;
    public int MaxRooms = 5;
    public int MinRoomSize = 7;
    public int MaxRoomSize = 11;
    public int CorridorLength = 3;
    public int MinEnemies = 1;
    public int MaxEnemies = 3;
    public float ChestChance = 0.5f;
    public float TrapChance = 0.3f;

    [HideInInspector] public bool StartPlayerAtEntrance = true;
    [HideInInspector] public List<DungeonRoom> Rooms = new List<DungeonRoom>();
    [HideInInspector] public DungeonDoor Entrance;
    [HideInInspector] public DungeonDoor Exit;

    /// <summary>
    /// Grid neighbours in the order right, up, left, down; the room walk and PlayerSpot both index
    /// into this order.
    /// </summary>
    static readonly Vector2[] Steps = new Vector2[] { Vector2.right, Vector2.up, -Vector2.right, -Vector2.up };

    /// <summary>
    /// Tile plan keyed by grid point. A later Mark on the same point replaces the type, which is
    /// how corridors turn room walls into floor and doors.
    /// </summary>
    Dictionary<Vector2, DungeonWallType> Map = new Dictionary<Vector2, DungeonWallType>();
    /// <summary>
    /// Points in the order they were first marked; Build walks this list rather than the
    /// dictionary, so placement order follows marking order.
    /// </summary>
    List<Vector2> MapOrder = new List<Vector2>();
    Dictionary<Vector2, DungeonRoom> MapRoom = new Dictionary<Vector2, DungeonRoom>();

    void Awake()
    {
        DBTerrain.CurrentBuilder = this;
        if (OtherParent == null)
        {
            OtherParent = transform;
        }
    }

    void OnDestroy()
    {
        if (DBTerrain.CurrentBuilder == this)
        {
            DBTerrain.CurrentBuilder = null;
        }
    }

    public static Vector3 ConvertPointToPosition(Vector2 Point)
    {
        // Grid x and y map straight to world x and y with z at 0; with TileSize 1, point (3, 2)
        // lands at (3, 2, 0).
        return new Vector3(Point.x * TileSize, Point.y * TileSize, 0);
    }

    public void Build()
    {
        if (Collection == null)
        {
            Collection = FindCollection();
        }

        // Rooms walk from cell to free neighbouring cell.
        List<Vector2> Cells = new List<Vector2>();
        Cells.Add(Vector2.zero);
        // Random.Range with ints excludes its upper bound, so the +1 lets MaxRooms itself be
        // drawn; with 3 and 5 the count is 3, 4 or 5.
        int Count = Random.Range(MinRooms, MaxRooms + 1);
        for (int i = 1; i < Count; i++)
        {
            List<Vector2> Free = new List<Vector2>();
            for (int s = 0; s < Steps.Length; s++)
            {
                // Each new cell is a free neighbour of the previous cell only, so the chain is a
                // self-avoiding walk where every room touches the next; a boxed-in walk stops
                // early with fewer rooms.
                if (!Cells.Contains(Cells[i - 1] + Steps[s]))
                {
                    Free.Add(Cells[i - 1] + Steps[s]);
                }
            }
            if (Free.Count == 0)
            {
                break;
            }
            Cells.Add(Free[Random.Range(0, Free.Count)]);
        }

        // Spacing between cell origins: the largest room plus the corridor gap. With MaxRoomSize
        // 11 and CorridorLength 3 a cell is 14 tiles, and a 7-wide room in cell x 1 starts at 14 +
        // (11 - 7) / 2 = 16, centring smaller rooms in their cell.
        int Cell = MaxRoomSize + CorridorLength;
        Rooms.Clear();
        for (int i = 0; i < Cells.Count; i++)
        {
            int SizeX = Random.Range(MinRoomSize, MaxRoomSize + 1);
            int SizeY = Random.Range(MinRoomSize, MaxRoomSize + 1);
            DungeonRoom Room = new DungeonRoom((int)Cells[i].x * Cell + (MaxRoomSize - SizeX) / 2, (int)Cells[i].y * Cell + (MaxRoomSize - SizeY) / 2, SizeX, SizeY);
            Rooms.Add(Room);
            MarkRoom(Room);
        }
        for (int i = 1; i < Rooms.Count; i++)
        {
            Connect(Rooms[i - 1], Rooms[i], Cells[i] - Cells[i - 1], Cells[i], Cell);
        }

        for (int i = 0; i < MapOrder.Count; i++)
        {
            DungeonWallType Type = Map[MapOrder[i]];
            List<DungeonObject> Walls = Collection.GetWalls(Type);
            // Wall types with no pieces in the collection fall back to a floor piece; if the
            // collection has no floor pieces either, the tile is left empty.
            if (Walls == null || Walls.Count == 0)
            {
                Type = DungeonWallType.Floor;
                Walls = Collection.GetWalls(Type);
            }
            if (Walls != null && Walls.Count > 0)
            {
                DungeonRoom Room;
                MapRoom.TryGetValue(MapOrder[i], out Room);
                Place(Collection.GetWall(Type), MapOrder[i], Room);
            }
        }

        Vector2 EntrancePoint = Vector2.zero;
        Vector2 ExitPoint = Vector2.zero;
        if (Collection.StairsGoingUp != null)
        {
            // The stairs reserve their tiles in the first room. If ten tries find no fit, nothing
            // is placed, Entrance becomes null and EntrancePoint falls back to the room centre;
            // Entrance is also null when the prefab is not a DungeonDoor.
            Entrance = PlaceInRoom(Collection.StairsGoingUp, Rooms[0], out EntrancePoint) as DungeonDoor;
        }
        if (Collection.StairsGoingDown != null)
        {
            Exit = PlaceInRoom(Collection.StairsGoingDown, Rooms[Rooms.Count - 1], out ExitPoint) as DungeonDoor;
        }
        // Both start tiles are worked out and reserved before FillRoom, so clutter and chests,
        // which check taken tiles, cannot be placed on them.
        Vector2 EntranceSpot = PlayerSpot(Rooms[0], EntrancePoint);
        Vector2 ExitSpot = PlayerSpot(Rooms[Rooms.Count - 1], ExitPoint);
        Rooms[0].TakePoint((int)EntranceSpot.x, (int)EntranceSpot.y);
        Rooms[Rooms.Count - 1].TakePoint((int)ExitSpot.x, (int)ExitSpot.y);

        for (int r = 0; r < Rooms.Count; r++)
        {
            // The first room is filled with Dangerous false, so it gets clutter and chests but no
            // traps or enemies.
            FillRoom(Rooms[r], r > 0);
        }

        if (MainCharacter.instance != null)
        {
            MainCharacter.instance.transform.position = ConvertPointToPosition(StartPlayerAtEntrance ? EntranceSpot : ExitSpot);
        }
    }

    DungeonCollection FindCollection()
    {
        DungeonCollection[] Collections = GetComponentsInChildren<DungeonCollection>();
        for (int i = 0; i < Collections.Length; i++)
        {
            // A collection whose GameObject name equals the current quest's scene wins; otherwise
            // the first child found is used, and no children gives null.
            if (QuestLoader.Exists && Collections[i].name == QuestLoader.CurrentQuest.QuestScene)
            {
                return Collections[i];
            }
        }
        return Collections.Length > 0 ? Collections[0] : null;
    }

    void Mark(int X, int Y, DungeonWallType Type, DungeonRoom Room)
    {
        Vector2 Point = new Vector2(X, Y);
        // Only a point's first mark adds it to MapOrder, so remarking keeps its position in the
        // order while its type and room are replaced.
        if (!Map.ContainsKey(Point))
        {
            MapOrder.Add(Point);
        }
        Map[Point] = Type;
        MapRoom[Point] = Room;
    }

    void MarkRoom(DungeonRoom Room)
    {
        // Inclusive far edges: a 7 by 7 room at (2, 2) has Right and Top at 8, walls on that ring
        // and a 5 by 5 floor inside.
        int Right = Room.PosX + Room.SizeX - 1;
        int Top = Room.PosY + Room.SizeY - 1;
        for (int x = Room.PosX; x <= Right; x++)
        {
            for (int y = Room.PosY; y <= Top; y++)
            {
                DungeonWallType Type = DungeonWallType.Floor;
                if (x == Room.PosX)
                    Type = y == Room.PosY ? DungeonWallType.OuterBottomLeft : y == Top ? DungeonWallType.OuterTopLeft : DungeonWallType.Left;
                else if (x == Right)
                    Type = y == Room.PosY ? DungeonWallType.OuterBottomRight : y == Top ? DungeonWallType.OuterTopRight : DungeonWallType.Right;
                else if (y == Room.PosY)
                    Type = DungeonWallType.Bottom;
                else if (y == Top)
                    Type = DungeonWallType.Top;
                Mark(x, y, Type, Room);
            }
        }
    }

    /// <summary>
    /// A straight corridor along the middle line of the two cells, with a door into the room it
    /// leads to.
    /// </summary>
    void Connect(DungeonRoom From, DungeonRoom To, Vector2 Step, Vector2 ToCell, int Cell)
    {
        bool Horizontal = Step.x != 0;
        // Low is the room nearer the origin on the step's axis: a step of +1 means From is lower,
        // a step of -1 means To is.
        DungeonRoom Low = (Step.x + Step.y) > 0 ? From : To;
        DungeonRoom High = Low == From ? To : From;
        if (Horizontal)
        {
            int y = (int)ToCell.y * Cell + MaxRoomSize / 2;
            int Start = Low.PosX + Low.SizeX - 1;
            // Runs from Low's right wall column to High's left wall column inclusive. With Low at
            // x 1 and 9 wide and High at x 14, x goes from 9 to 14: 9 and 14 become floor in their
            // own rooms' walls, and 10 to 13 are corridor floor with walls above and below.
            for (int x = Start; x <= High.PosX; x++)
            {
                bool Ends = x == Start || x == High.PosX;
                Mark(x, y, DungeonWallType.Floor, Ends ? (x == Start ? Low : High) : null);
                if (!Ends)
                {
                    Mark(x, y + 1, DungeonWallType.Top, null);
                    Mark(x, y - 1, DungeonWallType.Bottom, null);
                }
            }
            // The door goes on the wall of the room being entered, so it sits in To's wall.
            if (To == High)
                Mark(High.PosX, y, DungeonWallType.LeftDoor, High);
            else
                Mark(Start, y, DungeonWallType.RightDoor, Low);
        }
        else
        {
            int x = (int)ToCell.x * Cell + MaxRoomSize / 2;
            int Start = Low.PosY + Low.SizeY - 1;
            for (int y = Start; y <= High.PosY; y++)
            {
                bool Ends = y == Start || y == High.PosY;
                Mark(x, y, DungeonWallType.Floor, Ends ? (y == Start ? Low : High) : null);
                if (!Ends)
                {
                    Mark(x - 1, y, DungeonWallType.Left, null);
                    Mark(x + 1, y, DungeonWallType.Right, null);
                }
            }
            if (To == High)
                Mark(x, High.PosY, DungeonWallType.BottomDoor, High);
            else
                Mark(x, Start, DungeonWallType.UpDoor, Low);
        }
    }

    DungeonObject Place(DungeonObject Prefab, Vector2 Point, DungeonRoom Room)
    {
        DungeonObject Obj = Instantiate(Prefab, ConvertPointToPosition(Point), Prefab.transform.rotation) as DungeonObject;
        Obj.transform.parent = transform;
        Obj.PosX = (int)Point.x;
        Obj.PosY = (int)Point.y;
        Obj.Load(Room);
        return Obj;
    }

    DungeonObject PlaceInRoom(DungeonObject Prefab, DungeonRoom Room, out Vector2 Point)
    {
        // Up to ten random free points are tried; CanObjFit with Take true reserves the covered
        // tiles only when the piece fits.
        for (int i = 0; i < 10; i++)
        {
            Point = Room.GetRandomPoint(true);
            if (Room.CanObjFit((int)Point.x, (int)Point.y, Prefab, true))
            {
                return Place(Prefab, Point, Room);
            }
        }
        Point = Room.Center;
        return null;
    }

    void FillRoom(DungeonRoom Room, bool Dangerous)
    {
        List<DungeonObject> Clutter = Collection.GetWalls(DungeonWallType.Clutter);
        if (Clutter != null && Clutter.Count > 0)
        {
            // Clutter settings come from the DungeonClutter component of one clutter piece, whose
            // count and assignments decide what is placed; an assignment that does not fit is
            // skipped, not retried.
            DungeonClutter Kind = Collection.GetWall(DungeonWallType.Clutter).GetComponent<DungeonClutter>();
            int Count = Kind.GetCount();
            for (int i = 0; i < Count; i++)
            {
                DungeonClutterAssign Assign = Kind.GenerateAssignment(Room);
                if (Room.CanObjFit((int)Assign.Point.x, (int)Assign.Point.y, Assign.Obj, true))
                {
                    Place(Assign.Obj, Assign.Point, Room);
                }
            }
        }

        List<DungeonObject> Chests = Collection.GetWalls(DungeonWallType.Chest);
        if (Chests != null && Chests.Count > 0 && Random.Range(0f, 1f) < ChestChance)
        {
            Vector2 Point;
            PlaceInRoom(Collection.GetWall(DungeonWallType.Chest), Room, out Point);
        }

        if (!Dangerous)
        {
            return;
        }

        List<DungeonObject> Traps = Collection.GetWalls(DungeonWallType.Trap);
        if (Traps != null && Traps.Count > 0 && Random.Range(0f, 1f) < TrapChance)
        {
            Vector2 Point;
            PlaceInRoom(Collection.GetWall(DungeonWallType.Trap), Room, out Point);
        }

        if (Enemies.Length > 0)
        {
            int Count = Random.Range(MinEnemies, MaxEnemies + 1);
            for (int i = 0; i < Count; i++)
            {
                DungeonEnemy Prefab = Enemies[Random.Range(0, Enemies.Length)];
                // Enemies reserve only their single tile and skip CanObjFit, then join
                // Room.Enemies before Load; clean-room doors count that list.
                Vector2 Point = Room.GetRandomPoint(true);
                Room.TakePoint((int)Point.x, (int)Point.y);
                DungeonEnemy Enemy = Instantiate(Prefab, ConvertPointToPosition(Point), Prefab.transform.rotation) as DungeonEnemy;
                Enemy.transform.parent = transform;
                Enemy.PosX = (int)Point.x;
                Enemy.PosY = (int)Point.y;
                Room.Enemies.Add(Enemy);
                Enemy.Load(Room);
            }
        }
    }

    /// <summary>
    /// The first free interior tile beside the stairs, so the hero does not stand on them.
    /// </summary>
    Vector2 PlayerSpot(DungeonRoom Room, Vector2 Stairs)
    {
        for (int s = 0; s < Steps.Length; s++)
        {
            // Index (s + 3) % 4 tries the neighbours in the order down, right, up, left; only
            // IsInterior is checked, not taken tiles.
            Vector2 Spot = Stairs + Steps[(s + 3) % Steps.Length];
            if (Room.IsInterior((int)Spot.x, (int)Spot.y))
            {
                return Spot;
            }
        }
        return Room.Center;
    }
}
