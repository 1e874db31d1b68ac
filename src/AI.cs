using System.Collections.Generic;
using UnityEngine;

public class AI : Racer
{
    public static List<AI> members = new List<AI>();

    public bool collideWithObstacles;
    public bool takeBoosts;

    protected override void Awake()
    {
        base.Awake();
        // AIs of an unloaded scene are dropped first.
        members.RemoveAll(m => !m);
        members.Add(this);
    }

    /// <summary>
    /// Each AI runs its run-up and jumps by itself.
    /// </summary>
    public static void StartAll()
    {
        foreach (AI member in members)
        {
            member.SetModeRun(true);
        }
    }
}
