/*
 * Checks GameManager's match flow through the shared Match fixture: scene changes, resets, the
 * countdown, winner choice, map music, hit boxes and item pickups. Each test drives Host.Run
 * lines, in which a number is a count of frames, sixty to a second by the timer tests, and a key
 * name is held during them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchTests : Match
{
    [Fact]
    public void GameManagerOutlivesSceneLoadsAndAMenuCopyDestroysItself()
    {
        GameManager first = Manager;
        // StopPlay 0 loads MainMenu, yet both the static instance and a scene search must still
        // yield the first GameManager.
        Run("StopPlay 0");
        Assert.Same(first, GameManager.instance);
        Assert.Same(first, Object.FindAnyObjectByType<GameManager>());
    }

    [Fact]
    public void ResetStartAndStopAMatch()
    {
        // Change every field the reset restores, so the later checks prove ResetGameManager set
        // them.
        Stat(P1).score = 3;
        Stat(P2).HP = 40;
        Manager.timer = 5;
        Run("StopPlay 0");
        Assert.False(Manager.isPlayed);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        Run("ResetGameManager");
        Assert.All(Manager.playerStat, p => Assert.Equal((100, 0), (p.HP, p.score)));
        Assert.Equal(Manager.timerLimiter, Manager.timer);
        Assert.Equal(PlayerRoster.Null, Manager.Winner);
        Assert.False(Manager.hasWinner);
        Assert.False(Manager.isPlaying);

        Run("StartPlay");
        Assert.True(Manager.isPlayed);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void ResetKeepsTheMapChoiceOnlyInGameContent()
    {
        // Inside the match scene the reset keeps Map2; once StopPlay has loaded MainMenu, the same
        // reset falls back to Map1.
        Manager.maps = Maps.Map2;
        Run("ResetGameManager");
        Assert.Equal(Maps.Map2, Manager.maps);
        Run("StopPlay 0", "ResetGameManager");
        Assert.Equal(Maps.Map1, Manager.maps);
    }

    [Fact]
    public void CountdownRunsAndOnTimeoutTheHigherScoreWins()
    {
        float timer = Manager.timer;
        Run("60");
        Assert.Equal(timer - 1f, Manager.timer, 3);

        Stat(P2).score = 10;
        // With 0.5 s left, 31 frames (about 0.52 s) run the clock out, and P2's 10 against P1's 0
        // decides it.
        Manager.timer = 0.5f;
        Run("31");
        Assert.Equal(PlayerRoster.P2, Manager.Winner);
        Assert.True(Manager.hasWinner);
    }

    [Fact]
    public void TimeoutWithATieEndsWithNoWinner()
    {
        // Ten frames outlast 0.1 s; with both scores still 0, hasWinner is set yet Winner stays
        // Null.
        Manager.timer = 0.1f;
        Run("10");
        Assert.Equal(PlayerRoster.Null, Manager.Winner);
        Assert.True(Manager.hasWinner);
    }

    [Theory]
    [InlineData(PlayerRoster.P1, PlayerRoster.P2)]
    [InlineData(PlayerRoster.P2, PlayerRoster.P1)]
    public void KnockoutBeforeTimeoutGivesTheOtherTheWinAndStopsTheTimer(PlayerRoster knockedOut, PlayerRoster winner)
    {
        // HP set straight to 0 with time left; one frame lets the manager name the other fighter.
        Manager.playerStat.Find(p => p.playerRoster == knockedOut).HP = 0;
        Run("1");
        Assert.Equal(winner, Manager.Winner);
        Assert.True(Manager.hasWinner);

        float timer = Manager.timer;
        Run("30");
        Assert.Equal(timer, Manager.timer);
    }

    [Fact]
    public void TimerStopsWhilePlayIsStopped()
    {
        Run("StopPlay 0");
        float timer = Manager.timer;
        Run("60");
        Assert.Equal(timer, Manager.timer);
    }

    [Fact]
    public void SelectMapShowsTheSelectorAndPlaysTheMapMusic()
    {
        // A second Host.Start replaces the match the constructor began, so map selection starts
        // from scratch.
        Host.Start();
        Run("SelectMap 1");
        Assert.True(Manager.mapSelector.activeSelf);
        Assert.Equal("GameContent", SceneManager.GetActiveScene().name);
        Run("1");
        Assert.True(Manager.isPlaying);
        // The default Map1 activates audio source 0 only; after switching to Map2, source 1 is
        // active one frame later.
        Assert.True(Manager.audioSource[0].gameObject.activeSelf);
        Assert.False(Manager.audioSource[1].gameObject.activeSelf);

        Manager.maps = Maps.Map2;
        Run("1");
        Assert.True(Manager.audioSource[1].gameObject.activeSelf);
    }

    [Fact]
    public void HitBoxTakesItsValueFromAnEnteringPlayerAndExpires()
    {
        PlayerHitBox hitBox = Object.FindAnyObjectByType<PlayerHitBox>();
        // Twelve frames of P2 walking right meet the hit box, which takes 5 HP; a hundred more
        // outlast it.
        Run("12 rightArrow");
        Assert.Equal(95, Stat(P2).HP);
        Run("100");
        Assert.False(hitBox.gameObject.activeSelf);
    }

    [Fact]
    public void MaskPickupAddsScoreAndPoisonPickupCostsHP()
    {
        Run("20 a");
        Item mask = Stat(P1).maskSlot;
        Assert.Equal(ItemType.mask, mask.itemType);
        Assert.Equal(10, Stat(P1).score);
        Assert.False(mask.gameObject.activeSelf);

        // Past the hitbox's lifetime, so P2 only meets the poison.
        Run("100", "30 rightArrow");
        Item poison = Stat(P2).itemSlot;
        Assert.Equal(ItemType.poison, poison.itemType);
        Assert.Equal(90, Stat(P2).HP);
        Assert.False(poison.gameObject.activeSelf);
    }
}
