using UnityEngine;
using Xunit;

// The engine stand-in is one world per process, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh session, starts a match as the menu buttons would and waits out the
/// first half second, in which every fighter is still inside PlayerHealth's invincibility window.
/// </summary>
public abstract class Match
{
    protected Match()
    {
        Host.Start();
        Run("ResetGameManager", "StartPlay", "30");
    }

    protected static string Run(params string[] lines)
    {
        string status = "";
        foreach (string line in lines) status = Host.Run(line);
        return status;
    }

    protected static PlayerHealth P1 => Host.Fighter(PlayerRoster.P1);
    protected static PlayerHealth P2 => Host.Fighter(PlayerRoster.P2);
    protected static GameManager Manager => GameManager.instance;

    protected static PlayerStat Stat(PlayerHealth fighter) => Manager.playerStat.Find(p => p.playerRoster == fighter.playerRoster);
}
