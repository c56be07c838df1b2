using UnityEngine;

public class DungeonRoom
{
}
