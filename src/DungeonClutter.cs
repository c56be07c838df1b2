/*
 * Places and manages clutter props inside a dungeon room. Placement runs as GetCount, then
 * GenerateAssignment. DungeonRoomSettings normalises its weights and rolls one of three layouts.
 * The chosen layout settings class turns a fractional room position into a tile point through
 * ConvertPercentageToPoint and returns it as a DungeonClutterAssign. On Load a piece may pre-spawn
 * a hidden pickup; if destructable, it either destroys itself when its saved destroyed flag is set
 * or registers its ObjectID with QuestLoader. Hit counts HP down, and OnDestruct plays effects,
 * releases the pickup, saves the flag and unregisters the ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class DungeonClutter : DungeonObject, DungeonDestructable
{
    public DungeonRoomSettings MainSettings;
    /// <summary>
    /// Holds orientation-specific variants; the Left, Right, Up and Down properties read from it
    /// with fallbacks.
    /// </summary>
    public DirectionalPrefab Directional;

    public bool Destructable;
    public DestructableSettings DestructSettings;

    public DungeonSound SFXOnHit;
    public DungeonSound SFXOnBreak;

    /// <summary>
    /// Remaining hits, reset from DestructSettings.HP on every Load and only decremented while
    /// Destructable is set.
    /// </summary>
    private float HP;

    public override void Load(DungeonRoom Room)
    {
        base.Load(Room);
        this.HP = DestructSettings.HP;

        // This roll gates the drop before GetItem rolls GlobalPercentage again unless forced, so
        // with 0.5 both gates pass with chance 0.5 × 0.5 = 0.25.
        if (Random.Range(0.0f, 1.0f) < DestructSettings.GlobalPercentage)
        {
            GenerateItem(false);
        }

        if (Destructable)
        {
            // The key is ObjectID plus a fixed suffix that OnDestruct writes with the same text;
            // both must stay identical or destroyed clutter would reappear.
            if (GameSave.GetGlobalBool(ObjectID + "Destoyed", false))
            {
                GameObject.Destroy(gameObject);
            }
            else
            {
                // The Contains check keeps ClutterIDs free of duplicates when Load runs again for
                // the same ID.
                if (!QuestLoader.instance.ClutterIDs.Contains(ObjectID))
                {
                    QuestLoader.instance.ClutterIDs.Add(ObjectID);
                }
            }
        }

        // The particle system is re-enabled and cleared so it starts idle; OnDestruct later
        // detaches and plays it.
        if (DestructSettings.OnDestroyParticle != null)
        {
            DestructSettings.OnDestroyParticle.gameObject.SetActive(true);
            DestructSettings.OnDestroyParticle.Clear();
        }
    }    

    /// <summary>
    /// Does nothing if an item is already held, so repeated calls keep the first pickup. GetItem
    /// returns a prefab, which is replaced here by an instance parented to this clutter and hidden
    /// until OnDestruct shows it. Force skips GetItem's GlobalPercentage roll.
    /// </summary>
    public void GenerateItem(bool Force = false)
    {
        if(DestructSettings.ItemLeftBehind == null)
        {
            DestructSettings.ItemLeftBehind = DestructSettings.GetItem(Force);
            if (DestructSettings.ItemLeftBehind != null)
            {
                DestructSettings.ItemLeftBehind = GameObject.Instantiate(DestructSettings.ItemLeftBehind) as InGamePickup;
                DestructSettings.ItemLeftBehind.transform.parent = transform;
                DestructSettings.ItemLeftBehind.gameObject.SetActive(false);
            }
        }
    }

    public int GetCount()
    {
        // MainSettings rolls a fresh count on every call, so each call can return a different
        // number.
        return MainSettings.GetCount();
    }

    public DungeonClutterAssign GenerateAssignment(DungeonRoom Room)
    {
        // Flatten normalises the weights in place; calling it again leaves them unchanged because
        // they already sum to 1. Room is set here because ConvertPercentageToPoint reads it, so
        // this must run with the target room before any layout generates.
        MainSettings.Flatten();
        this.Room = Room;
        return MainSettings.Generate(this);
    }

    [System.Serializable]
    public class DungeonRoomSettings
    {
        [HideInInspector] public static Vector2 Spacing = Vector2.zero; //currently unused

        public int MinNumber = 1;
        public int MaxNumber = 6;
        /// <summary>
        /// Holds the count from the most recent GetCount roll.
        /// </summary>
        private int NumberOfElements;

        /// <summary>
        /// Relative weights that need not sum to 1; Flatten divides each by the group sum, so 2, 1,
        /// 1 becomes 0.5, 0.25, 0.25.
        /// </summary>
        public float ChanceOfUsingWholeRoom = 0.5f;
        public float ChanceOfUsingHalfRoom = 0.25f;
        public float ChanceOfUsingQuarterRoom = 0.25f;

        /// <summary>
        /// Layout weights, normalised by Flatten the same way as the room-portion weights.
        /// </summary>
        public float ChanceOfCenterLayout = 0.33f;
        public float ChanceOfBorderLayout = 0.33f;
        public float ChanceOfRandomLayout = 0.33f;

        public DungeonRoomCenterLayoutSettings CenterLayoutSettings;
        public DungeonRoomBorderLayoutSettings BorderLayoutSettings;
        public DungeonRoomRandomLayoutSettings RandomLayoutSettings;

        private int Layout;
        private int WholeHalfQuarter;
        private bool Left;
        private bool Top;

        public int GetCount()
        {
            // Integer Random.Range excludes its upper bound, hence the +1: MinNumber 1 and
            // MaxNumber 6 give 1 to 6 inclusive.
            NumberOfElements = Random.Range(MinNumber, MaxNumber+1);
            return NumberOfElements;
        }

        public void Flatten()
        {
            float SumOne = ChanceOfUsingWholeRoom + ChanceOfUsingHalfRoom + ChanceOfUsingQuarterRoom;
            this.ChanceOfUsingWholeRoom /= SumOne;
            this.ChanceOfUsingHalfRoom /= SumOne;
            this.ChanceOfUsingQuarterRoom /= SumOne;

            float SumTwo = ChanceOfBorderLayout + ChanceOfCenterLayout + ChanceOfRandomLayout;
            this.ChanceOfBorderLayout /= SumTwo;
            this.ChanceOfCenterLayout /= SumTwo;
            this.ChanceOfRandomLayout /= SumTwo;
        }

        public DungeonClutterAssign Generate(DungeonClutter Obj)
        {
            // Left, Top and WholeHalfQuarter are rolled here, but nothing reads them.
            Left = Random.Range(0, 2) == 0;
            Top = Random.Range(0, 2) == 0;

            // Cumulative pick over normalised weights: with 0.5, 0.25, 0.25, a roll of 0.6 is not
            // below 0.5 but is below 0.75, giving 1.
            float PercentageSelect = Random.Range(0.0f, 1.0f);
            if (PercentageSelect < ChanceOfUsingWholeRoom)
            {
                WholeHalfQuarter = 0;
            }
            else if (PercentageSelect < ChanceOfUsingWholeRoom + ChanceOfUsingHalfRoom)
            {
                WholeHalfQuarter = 1;
            }
            else
            {
                WholeHalfQuarter = 2;
            }

            // Layout 0 is centre, 1 border, 2 random; with each weight normalised to one third, a
            // roll of 0.5 lands on border.
            PercentageSelect = Random.Range(0.0f, 1.0f);
            if (PercentageSelect < ChanceOfCenterLayout)
            {
                Layout = 0;
            }
            else if (PercentageSelect < ChanceOfCenterLayout + ChanceOfBorderLayout)
            {
                Layout = 1;
            }
            else
            {
                Layout = 2;
            }

            if (Layout == 0)
            {
                return CenterLayoutSettings.Generate(Obj);
            }
            else if (Layout == 1)
            {
                return BorderLayoutSettings.Generate(Obj);
            }
            else
            {
                return RandomLayoutSettings.Generate(Obj);
            }
        }
    }
    [System.Serializable]
    public class DungeonRoomCenterLayoutSettings
    {
        /// <summary>
        /// Chance that the centre point is shifted along the room's longer axis.
        /// </summary>
        public float PercentageOfExtending;
        private bool Extending;
        private float Padding = 0.1f;

        public DungeonClutterAssign Generate(DungeonClutter Obj)
        {
            RollDice();

            Vector2 CenterPoint = Obj.ConvertPercentageToPoint(Vector2.one * 0.5f);
            if (Extending)
            {
                bool Horizontal = Obj.Room.SizeX > Obj.Room.SizeY;
                // The size difference is halved with integer division before FloorToInt, so it
                // truncates toward zero. For SizeX 12 and SizeY 5, (12-5)/2 = 3 moves the point 3
                // tiles along +x. For SizeX 6 and SizeY 12, (6-12)/2 = -3 gives (0, -3). Equal
                // sizes give no push.
                Vector2 Push = Mathf.FloorToInt((Obj.Room.SizeX - Obj.Room.SizeY) / 2) * ((Horizontal) ? Vector2.right : Vector2.up);
                Vector2 ExpandPoint = CenterPoint + Push;
                // The pushed side is tried first, then the mirrored side; if CanObjFit rejects
                // both, the unshifted centre is kept.
                if (Obj.Room.CanObjFit((int)ExpandPoint.x, (int)ExpandPoint.y, Obj, false))
                {
                    CenterPoint = ExpandPoint;
                }
                else
                {
                    ExpandPoint = CenterPoint - Push;
                    if (Obj.Room.CanObjFit((int)ExpandPoint.x, (int)ExpandPoint.y, Obj, false))
                    {
                        CenterPoint = ExpandPoint;
                    }
                }
            }

            return new DungeonClutterAssign(CenterPoint, Obj);
        }

        private void RollDice()
        {
            Extending = Random.Range(0.0f, 1.0f) < PercentageOfExtending;
        }
    }
    [System.Serializable]
    public class DungeonRoomBorderLayoutSettings
    {
        public float PercentageOfSymmetry = 0.5f;

        private int BorderLayout;
        private float Offset;
        private bool Symmetry;
        private bool HorizontalSymmetry;
        private bool VerticalSymmetry;

        public DungeonClutterAssign Generate(DungeonClutter Obj)
        {
            RollDice();

            // Border picks the edge's start corner and EdgeStep its direction. BorderLayout 0
            // starts at (0,0) and runs along +x, 1 starts at (1,0) and runs along +y, 2 starts at
            // (1,1) and runs along -x, and 3 starts at (0,1) and runs along -y. Offset is the
            // fraction along that edge, so layout 1 with Offset 0.25 gives (1, 0.25).
            Vector2 Border = new Vector2(Mathf.FloorToInt(((this.BorderLayout + 1)  % 4) / 2), Mathf.FloorToInt(this.BorderLayout / 2));
            Vector2 EdgeStep = new Vector2(((BorderLayout % 2 == 0) ? 1 : 0) * ((BorderLayout / 2 < 1) ? 1 : -1), ((BorderLayout % 2 == 1) ? 1 : 0) * ((BorderLayout / 2 < 1) ? 1 : -1));
            Vector2 Percentage = Border + EdgeStep * this.Offset;
            Vector2 Point = Obj.ConvertPercentageToPoint(Percentage);

            // GetObjectFromInt uses the same indices, so the y=0 edge gets the Down variant, x=1
            // Right, y=1 Up and x=0 Left.
            return new DungeonClutterAssign(Point, Obj.GetObjectFromInt(BorderLayout));
        }

        private void RollDice()
        {
            BorderLayout = Random.Range(0, 4);
            Offset = Random.Range(0.0f, 1.0f);
            Symmetry = Random.Range(0.0f, 1.0f) < PercentageOfSymmetry;
            HorizontalSymmetry = Random.Range(0, 2) == 0;
            VerticalSymmetry = Random.Range(0, 2) == 0;
        }
    }
    [System.Serializable]
    public class DungeonRoomRandomLayoutSettings
    {
        public float PercentageOfSymmetry = 0.5f;

        private bool Symmetry;
        private int SymmetryLayout;

        public float PercentageOfHorizSymmetry = 0.33f;
        public float PercentageOfVertSymmetry = 0.33f;
        public float PercentageOfQuadSymmetry = 0.33f;

        public DungeonClutterAssign Generate(DungeonClutter Obj)
        {
            RollDice();

            // Both axes are independent uniform fractions covering the whole interior.
            Vector2 Position = new Vector2(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));

            return new DungeonClutterAssign(Obj.ConvertPercentageToPoint(Position), Obj);
        }

        private void RollDice()
        {
            Symmetry = Random.Range(0.0f, 1.0f) < PercentageOfSymmetry;

            float Select = Random.Range(0.0f, 1.0f);
            // Same cumulative pick as the room settings, but these weights are never normalised;
            // with the defaults summing to 0.99, a roll of 0.995 falls through to 2.
            if (Select < PercentageOfHorizSymmetry)
            {
                SymmetryLayout = 0;
            }
            else if (Select < PercentageOfHorizSymmetry + PercentageOfVertSymmetry)
            {
                SymmetryLayout = 1;
            }
            else
            {
                SymmetryLayout = 2;
            }
        }
    }


    /// <summary>
    /// Returns the Left variant, else the Right one, else this object; Right, Up and Down follow
    /// the same pattern with their opposite direction as the fallback.
    /// </summary>
    public DungeonObject Left
    {
        get
        {
            if(Directional.Left != null)
            {
                return Directional.Left;
            }
            else if(Directional.Right != null)
            {
                return Directional.Right;
            }
            else
            {
                return this;
            }
        }
    }
    public DungeonObject Right
    {
        get
        {
            if (Directional.Right != null)
            {
                return Directional.Right;
            }
            else if (Directional.Left != null)
            {
                return Directional.Left;
            }
            else
            {
                return this;
            }
        }
    }
    public DungeonObject Up
    {
        get
        {
            if (Directional.Up != null)
            {
                return Directional.Up;
            }
            else if (Directional.Down != null)
            {
                return Directional.Down;
            }
            else
            {
                return this;
            }
        }
    }
    public DungeonObject Down
    {
        get
        {
            if (Directional.Down != null)
            {
                return Directional.Down;
            }
            else if (Directional.Up != null)
            {
                return Directional.Up;
            }
            else
            {
                return this;
            }
        }
    }

    /// <summary>
    /// Maps a 0 to 1 fraction onto the room inside its one-tile border, subtracting the same
    /// fraction of the object's own size so that 1 puts the object's far side against the inner
    /// wall. Example: PosX 10, room SizeX 12, object SizeX 2, x 0.5 gives 11 + floor(10 × 0.5) -
    /// floor(2 × 0.5) = 15.
    /// </summary>
    public Vector2 ConvertPercentageToPoint(Vector2 Percentage)
    {
        int RoomPosX = Room.PosX + 1;
        int RoomPosY = Room.PosY + 1;

        int RoomSizeX = Room.SizeX - 2;
        int RoomSizeY = Room.SizeY - 2;

        return new Vector2(RoomPosX + Mathf.FloorToInt(RoomSizeX * Percentage.x) - Mathf.FloorToInt(SizeX * Percentage.x),
                           RoomPosY + Mathf.FloorToInt(RoomSizeY * Percentage.y) - Mathf.FloorToInt(SizeY * Percentage.y));
    }

    /// <summary>
    /// Indices match the border layout's edges; any value outside 0 to 3 returns this object.
    /// </summary>
    public DungeonObject GetObjectFromInt(int i)
    {
        if(i == 0)
        {
            return Down;
        }
        else if(i == 1)
        {
            return Right;
        }
        else if (i == 2)
        {
            return Up;
        }
        else if (i == 3)
        {
            return Left;
        }

        return this;
    }

    public virtual void Hit()
    {
        // The hit sound plays even when the clutter cannot break.
        SFXOnHit.Play();
        if (Destructable)
        {
            HP--;
            // The <= test means an HP of 1, or any HP of 0 or below, breaks on the first hit.
            if (HP <= 0)
            {
                OnDestruct();
            }
        }
    }
    public virtual void OnDestruct()
    {
        SFXOnBreak.Play();
        if (DestructSettings.OnDestroyParticle != null)
        {
            // The particle is moved under the terrain so it keeps playing after this GameObject is
            // destroyed, and is scheduled for removal after its duration.
            DestructSettings.OnDestroyParticle.transform.parent = DBTerrain.CurrentTerrain.transform;
            DestructSettings.OnDestroyParticle.Play();
            GameObject.Destroy(DestructSettings.OnDestroyParticle, DestructSettings.OnDestroyParticle.duration);
        }

        if (DestructSettings.ItemLeftBehind != null)
        {
            InGamePickup Item = DestructSettings.ItemLeftBehind;
            Item.gameObject.SetActive(true);
            // Reparenting before Destroy is required, since as a child the pickup would be
            // destroyed with the clutter.
            Item.transform.parent = DBTerrain.CurrentBuilder.OtherParent;
            Item.transform.position = transform.position;
        }

        GameSave.SetGlobalBool(ObjectID + "Destoyed", true);
        QuestLoader.instance.ClutterIDs.Remove(ObjectID);

        GameObject.Destroy(gameObject);
    }
}

[System.Serializable]
public class DestructableSettings
{
    public ParticleSystem OnDestroyParticle;
    public int HP = 1;
    /// <summary>
    /// Chance used both by Load's roll and by GetItem's unforced roll.
    /// </summary>
    public float GlobalPercentage = 1.0f;
    public DestructableItems[] PotentialItems = new DestructableItems[0];

    /// <summary>
    /// After GenerateItem this holds the instantiated, inactive pickup rather than a prefab.
    /// </summary>
    [HideInInspector] public InGamePickup ItemLeftBehind;

    /// <summary>
    /// Normalises PotentialItems weights in place, then subtracts each weight from the roll until
    /// the roll fits. Weights 3 and 1 become 0.75 and 0.25; a roll of 0.8 exceeds 0.75, drops to
    /// 0.05 and picks the second item. Returns null when the gate roll fails or the array is empty.
    /// </summary>
    public InGamePickup GetItem(bool Force = false)
    {
        if (Force || Random.Range(0.0f, 1.0f) < GlobalPercentage)
        {
            float PercentageSum = 0.0f;
            for (int i = 0; i < PotentialItems.Length; i++)
            {
                PercentageSum += PotentialItems[i].PercentageChance;
            }

            for (int i = 0; i < PotentialItems.Length; i++)
            {
                PotentialItems[i].PercentageChance /= PercentageSum;
            }

            float PercentageSelect = Random.Range(0.0f, 1.0f);
            for (int i = 0; i < PotentialItems.Length; i++)
            {
                if (PercentageSelect <= PotentialItems[i].PercentageChance)
                {
                    return PotentialItems[i].PotentialItem;
                }
                else
                {
                    PercentageSelect -= PotentialItems[i].PercentageChance;
                }
            }
        }

        return null;
    }
}
[System.Serializable]
public class DestructableItems
{
    public InGamePickup PotentialItem;
    public float PercentageChance = 1.0f;
}

/// <summary>
/// A placement result: the tile point and the object, possibly a directional variant, to place
/// there.
/// </summary>
public class DungeonClutterAssign
{
    public Vector2 Point;
    public DungeonObject Obj;

    public DungeonClutterAssign(Vector2 Point, DungeonObject Obj)
    {
        this.Point = Point;
        this.Obj = Obj;
    }
}
