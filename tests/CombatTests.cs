using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// J and K are read by both fighters. P1 walks up to P2 first; P1's scripts run before P2's in a
/// frame, so P1's hit lands first and the stunned P2 does not answer it.
/// </summary>
public class CombatTests : Match
{
    const string WalkInRange = "14 d";

    [Fact]
    public void GroundComboDamagesAndTheLastMoveKnocksBack()
    {
        Run(WalkInRange, "1", "1 j");
        Assert.Equal(90, Stat(P2).HP);
        Run("35", "1 j", "10");
        Assert.Equal(80, Stat(P2).HP);
        Assert.Equal(0f, P2.transform.position.y);

        Run("25", "1 j", "10");
        Assert.Equal(70, Stat(P2).HP);
        Assert.True(P2.transform.position.y > 0.5f);
    }

    [Fact]
    public void ComboStartsOverAfterTimeToReset()
    {
        // After a reset the third press is only the second move, so no knockback.
        Run(WalkInRange, "1", "1 j", "60", "1 j", "35", "1 j", "10");
        Assert.Equal(70, Stat(P2).HP);
        Assert.Equal(0f, P2.transform.position.y);
    }

    [Fact]
    public void AComboResetBeforeTheClipEndsLeavesTheAnimatorAttackingNoLonger()
    {
        // The second move's reset window (0.2 s) is shorter than the first move's clip (0.4 s).
        Stat(P1).groundCombos[1].timeToReset = 0.2f;
        Run("1 j", "60");
        var animatorValues = (System.Collections.Generic.Dictionary<string, object>)typeof(Animator)
            .GetField("values", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(P1.GetComponent<Animator>());
        Assert.False(P1.GetComponent<PlayerCombat>().isAttacking);
        Assert.Equal(false, animatorValues["IsAttacking"]);
    }

    [Fact]
    public void BlockFromTheFrontCutsDamageWithoutHitstunAndStopsAttacks()
    {
        // P1 air-attacks P2, who holds K; P2's own J is refused while it blocks.
        Run(WalkInRange, "1", "1 w", "6 k", "1 j k");
        Assert.Equal(95, Stat(P2).HP);
        Assert.False(P2.isStunned);
        Assert.Equal(100, Stat(P1).HP);
    }

    [Fact]
    public void BlockDoesNotCoverAHitFromBehind()
    {
        Run("1 rightArrow", "1", WalkInRange, "1", "1 w", "6 k", "1 j k");
        Assert.Equal(90, Stat(P2).HP);
        Assert.True(P2.isStunned);
    }

    [Fact]
    public void HitstunHoldsTheTargetAndInvincibilityIgnoresTheNextHit()
    {
        Run(WalkInRange, "1", "1 j");
        Assert.True(P2.isStunned);
        Run("5 leftArrow");
        Assert.Equal(2f, P2.transform.position.z);
        Run("15");
        Assert.False(P2.isStunned);

        Run("1 j");
        Assert.Equal(90, Stat(P2).HP);
    }

    [Fact]
    public void KnockedOutP2StopsMovingAndFighting()
    {
        Stat(P2).HP = 5;
        Run(WalkInRange, "1", "1 j");
        Assert.Equal(0, Stat(P2).HP);

        Run("40 leftArrow", "1 j");
        Assert.Equal(2f, P2.transform.position.z);
        Assert.Equal(100, Stat(P1).HP);
    }

    [Fact]
    public void KnockedOutP1StopsMovingAndFighting()
    {
        // P1 turns away, so only P2's answer to J lands.
        Stat(P1).HP = 5;
        Run("1 a", "1", "15 leftArrow", "1", "1 j");
        Assert.Equal(0, Stat(P1).HP);

        float z = P1.transform.position.z;
        Run("40 d", "1 j");
        Assert.Equal(z, P1.transform.position.z);
        Assert.Equal(100, Stat(P2).HP);
    }

    [Fact]
    public void AirComboDamagesFreezesAndTheLastMoveKnocksBack()
    {
        Run(WalkInRange, "1", "1 w upArrow", "7", "1 j");
        Assert.Equal(90, Stat(P2).HP);
        Assert.True(P2.isFrozenInAir);

        Run("35", "1 j", "5");
        Assert.Equal(80, Stat(P2).HP);
        Assert.True(P2.transform.position.y > P1.transform.position.y + 0.2f);
    }

    [Fact]
    public void AirFreezeTimesOutWhileTheLongerAirStunLasts()
    {
        Run(WalkInRange, "1", "1 w upArrow", "7", "1 j", "20");
        Assert.False(P2.isFrozenInAir);
        Assert.True(P2.isStunned);
        Run("60");
        Assert.True(P2.isStunned);
    }

    [Fact]
    public void AirChainStartsOverOnLanding()
    {
        FieldInfo index = typeof(PlayerAirCombat).GetField("currentAirComboIndex", BindingFlags.Instance | BindingFlags.NonPublic);
        Run("1 w", "7", "1 j");
        Assert.Equal(1, index.GetValue(P1.GetComponent<PlayerAirCombat>()));
        Run("140");
        Assert.Equal(0f, P1.transform.position.y, 2);
        Assert.Equal(0, index.GetValue(P1.GetComponent<PlayerAirCombat>()));
    }
}
