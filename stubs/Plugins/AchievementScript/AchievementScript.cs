// Stand-in for the achievements service AchievementScript: a plain stand-in that records the ids reported (each once, in order).
using System.Collections.Generic;
using UnityEngine;

public static class AchievementScript
{
    public static readonly List<string> Reported = new List<string>();

    public static void AddAchievement(string id)
    {
        if(Reported.Contains(id))
            return;
        Reported.Add(id);
        Debug.Log("AchievementScript: achievement " + id);
    }
}
