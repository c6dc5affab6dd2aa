/*
 * Checks walking, facing, jumping, blocking, attacking, launching and dashing, with P1 starting at
 * z = -2 and P2 at z = 2, by holding keys for counts of frames and reading the transforms.
 */
using UnityEngine;
using Xunit;

public class MovementTests : Match
{
    [Fact]
    public void P1WalksWithADFacingTheWayAndJumpsWithW()
    {
        // The walk starts a frame after the key: Update reads it, the next FixedUpdate moves.
        Run("10 d");
        Assert.Equal(-0.5f, P1.transform.position.z, 2);
        Assert.Equal(1f, P1.transform.forward.z);

        Run("10 a");
        Assert.Equal(-1f, P1.transform.forward.z);
        Assert.True(P1.transform.position.z < -0.5f);

        Run("1 w", "10");
        Assert.True(P1.transform.position.y > 1f);
    }

    [Fact]
    public void P2WalksWithTheArrowsFacingTheWayAndJumpsWithUp()
    {
        Run("10 leftArrow");
        Assert.Equal(0.5f, P2.transform.position.z, 2);
        Assert.Equal(-1f, P2.transform.forward.z);

        Run("10 rightArrow");
        Assert.Equal(1f, P2.transform.forward.z);
        Assert.True(P2.transform.position.z > 0.5f);

        Run("1 upArrow", "10");
        Assert.True(P2.transform.position.y > 1f);
    }

    [Fact]
    public void NoWalkWhileBlockingOrAttackingAndOnlyJumpingWhileLaunched()
    {
        // Holding k with d keeps P1 at its start; a j attack likewise stops the walk.
        Run("10 d k");
        Assert.Equal(-2f, P1.transform.position.z);

        Run("1", "1 j", "10 d");
        Assert.Equal(-2f, P1.transform.position.z);

        Run("30");
        // While isLaunching is set, walking stays off but w still lifts P1.
        P1.GetComponent<PlayerLauncher>().isLaunching = true;
        Run("10 d");
        Assert.Equal(-2f, P1.transform.position.z);
        Run("1 w", "10");
        Assert.True(P1.transform.position.y > 1f);
    }

    [Fact]
    public void DashMovesAboutSpeedTimesDurationAlongTheFacing()
    {
        // Thirty frames cover the dash: each fighter moves 7.5 along its facing, P1 toward +z, P2
        // toward -z.
        Run("1 leftShift rightShift", "30");
        Assert.Equal(-2f + 7.5f, P1.transform.position.z, 1);
        Assert.Equal(2f - 7.5f, P2.transform.position.z, 1);
    }

    [Fact]
    public void NextDashOnlyAfterTheCooldown()
    {
        // The press 30 frames after the first is ignored; twenty frames later the cooldown is
        // over, so the third press reaches 15.
        Run("1 leftShift", "29", "1 leftShift", "10");
        Assert.Equal(-2f + 7.5f, P1.transform.position.z, 1);

        Run("20", "1 leftShift", "30");
        Assert.Equal(-2f + 15f, P1.transform.position.z, 1);
    }
}
