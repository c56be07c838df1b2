using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One room of a generated floor, in grid tiles: walls on its outer ring, the interior inside it.
/// Tracks the interior tiles taken by pieces and the enemies that live in it.
/// </summary>
public class DungeonRoom
{
    public int PosX;
    public int PosY;
    public int SizeX;
    public int SizeY;
    public List<DungeonEnemy> Enemies = new List<DungeonEnemy>();

    bool[,] Taken;

    public DungeonRoom(int PosX, int PosY, int SizeX, int SizeY)
    {
        this.PosX = PosX;
        this.PosY = PosY;
        this.SizeX = SizeX;
        this.SizeY = SizeY;
        Taken = new bool[SizeX, SizeY];
    }

    public void RemoveEnemy(DungeonEnemy Enemy)
    {
        Enemies.Remove(Enemy);
    }

    public bool IsInterior(int X, int Y)
    {
        return X > PosX && X < PosX + SizeX - 1 && Y > PosY && Y < PosY + SizeY - 1;
    }

    /// <summary>
    /// True when every tile the object covers from (X, Y) is free interior; Take marks them used.
    /// </summary>
    public bool CanObjFit(int X, int Y, DungeonObject Obj, bool Take)
    {
        for (int x = X; x < X + Obj.SizeX; x++)
        {
            for (int y = Y; y < Y + Obj.SizeY; y++)
            {
                if (!IsInterior(x, y) || Taken[x - PosX, y - PosY])
                {
                    return false;
                }
            }
        }
        if (Take)
        {
            for (int x = X; x < X + Obj.SizeX; x++)
            {
                for (int y = Y; y < Y + Obj.SizeY; y++)
                {
                    Taken[x - PosX, y - PosY] = true;
                }
            }
        }
        return true;
    }

    public void TakePoint(int X, int Y)
    {
        if (IsInterior(X, Y))
        {
            Taken[X - PosX, Y - PosY] = true;
        }
    }

    /// <summary>
    /// A random interior tile; with FreeOnly it tries a few draws for one no piece has taken.
    /// </summary>
    public Vector2 GetRandomPoint(bool FreeOnly)
    {
        int X = 0;
        int Y = 0;
        for (int i = 0; i < 10; i++)
        {
            X = Random.Range(PosX + 1, PosX + SizeX - 1);
            Y = Random.Range(PosY + 1, PosY + SizeY - 1);
            if (!FreeOnly || !Taken[X - PosX, Y - PosY])
            {
                break;
            }
        }
        return new Vector2(X, Y);
    }

    /// <summary>
    /// A random tile of the wall ring, corners excluded.
    /// </summary>
    public Vector2 GetRandomBorderPoint()
    {
        int Side = Random.Range(0, 4);
        if (Side < 2)
        {
            return new Vector2(Random.Range(PosX + 1, PosX + SizeX - 1), Side == 0 ? PosY : PosY + SizeY - 1);
        }
        return new Vector2(Side == 2 ? PosX : PosX + SizeX - 1, Random.Range(PosY + 1, PosY + SizeY - 1));
    }

    public Vector2 Center
    {
        get { return new Vector2(PosX + SizeX / 2, PosY + SizeY / 2); }
    }
}
