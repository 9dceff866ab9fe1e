/*
 * Checks the hats that act with no key. These effects include values written into the character's
 * component refs once the hat is set up, statuses pinned each frame, and changes to how much an
 * added status counts. Others are timed or depend on the situation. Wear already runs 0.6 seconds,
 * so setup has happened when each test starts. The tests then change the world and advance it with
 * RunFrame for one frame or Run for a span. Finally they read back fields, statuses, the transform
 * or GameLog entries.
 */
using Peak.Afflictions;
using UnityEngine;
using Xunit;
using STATUS = CharacterAfflictions.STATUSTYPE;

namespace CosmeticBuffs.Tests;

/// <summary>The hats without a key: values set at Start, held each frame, timed, and patched.</summary>
public class HatTests : World
{
    /// <summary>
    /// part names a public field of CharacterRefs, and field names a public float on that object.
    /// Both are found by reflection, so if either name does not exist, GetField returns null and
    /// the test fails on a null reference rather than on a value.
    /// </summary>
    [Theory]
    [InlineData("Hat.001", "movement", "gravityCurveSpeed", 0.265f)]
    [InlineData("AviatorHat", "movement", "drag", 0.88f)]
    [InlineData("Midsummer", "vineClimbing", "climbSpeed", 1.25f)]
    [InlineData("CourierHat", "climbing", "climbSpeed", 7f)]
    [InlineData("NinjaHeadband", "movement", "sprintMultiplier", 1.35f)]
    [InlineData("SunVisorHat", "items", "maxThrowForce", 2f)]
    [InlineData("CowboyHat", "ropeHandling", "climbSpeed", 1.4f)]
    [InlineData("Ice Hood Pink", "afflictions", "hotReductionCooldown", 1.5f)]
    [InlineData("ClimbingHelmet", "climbing", "climbSpeed", 4.4f)]
    [InlineData("FlapperHat", "afflictions", "sporesReductionCooldown", 7f)]
    [InlineData("FrogHat", "movement", "jumpImpulse", 600f)]
    [InlineData("Antlers", "movement", "movementModifier", 0.925f)]
    [InlineData("SpaceHelmet White", "balloons", "balloonFloatAmount", 1.1f)]
    public void AHatSetsItsValueAtStart(string hatName, string part, string field, float expected)
    {
        Character me = Wear(hatName);

        object refs = typeof(CharacterRefs).GetField(part).GetValue(me.refs);
        Assert.Equal(expected, (float)refs.GetType().GetField(field).GetValue(refs), 3);
    }

    /// <summary>
    /// A status is set and one frame of 0.02 seconds is run. The hat must have brought the status
    /// to the held value: StrawHat takes Hot from 1 to 0.4, and Ice Hood Blue takes Cold to zero.
    /// </summary>
    [Theory]
    [InlineData("StrawHat", STATUS.Hot, 1f, 0.4f)]
    [InlineData("DesertHat", STATUS.Hot, 1f, 0.85f)]
    [InlineData("SunVisorHat", STATUS.Heat, 1f, 0.5f)]
    [InlineData("Ice Hood Blue", STATUS.Cold, 1f, 0f)]
    public void AHatHoldsAStatusEachFrame(string hatName, STATUS status, float set, float held)
    {
        Character me = Wear(hatName);
        me.refs.afflictions.SetStatus(status, set);
        PlayerLoop.RunFrame(0.02f);

        Assert.Equal(held, me.refs.afflictions.GetCurrentStatus(status), 3);
    }

    /// <summary>
    /// Each case adds 0.2 of a status and measures the real increase from the value before, so
    /// statuses already set by the hat do not matter. A result of 0.1 means the add was halved, 0.3
    /// that it grew by half, and 0 that it was blocked. Antlers gives 0.1504 of injury and
    /// GothicHat 0.1333, compared to three places.
    /// </summary>
    [Theory]
    [InlineData("DesertHat", STATUS.Heat, 0.1f)]
    [InlineData("AviatorHat", STATUS.Cold, 0.1f)]
    [InlineData("Ice Hood Blue", STATUS.Heat, 0.3f)]
    [InlineData("Antlers", STATUS.Injury, 0.1504f)]
    [InlineData("ArrowHat", STATUS.Injury, 0f)]
    [InlineData("KnightHelmet", STATUS.Injury, 0.1f)]
    [InlineData("KnightHelmet", STATUS.Cursed, 0f)]
    [InlineData("GothicHat", STATUS.Injury, 0.1333f)]
    [InlineData("GothicHat", STATUS.Cold, 0f)]
    public void AHatPatchChangesTheStatusAdded(string hatName, STATUS status, float added)
    {
        Character me = Wear(hatName);
        float before = me.refs.afflictions.GetCurrentStatus(status);
        me.refs.afflictions.AddStatus(status, 0.2f);

        Assert.Equal(added, me.refs.afflictions.GetCurrentStatus(status) - before, 3);
    }

    [Fact]
    public void TheFedoraGrowsTheWearerAndHoldsStatusTwoAtZero()
    {
        Character me = Wear("Fedora");
        // Index 2 is written straight into the array rather than through SetStatus. One frame
        // later it must be zero again.
        me.refs.afflictions.currentStatuses[2] = 0.5f;
        PlayerLoop.RunFrame(0.02f);

        // The wearer must be 1.233 tall, move at 0.933, and have the AudioSource on its third
        // child at pitch 0.9.
        Assert.Equal(1.233f, me.transform.localScale.y);
        Assert.Equal(0.9f, me.transform.GetChild(2).GetComponent<AudioSource>().pitch);
        Assert.Equal(0.933f, me.refs.movement.movementModifier);
        Assert.Equal(0f, me.refs.afflictions.currentStatuses[2]);
    }

    [Fact]
    public void TheSailorHatSpeedsTheWearerInWaterOnly()
    {
        Character me = Wear("SailorHat");
        // Setup has already put a very large value in lastFroggedTime.
        Assert.Equal(2000000000f, me.data.lastFroggedTime);

        me.data.isInWater = true;
        PlayerLoop.RunFrame(0.02f);
        // The modifier is 1.65 in water and back to 1 on the next frame out of it, so it is set
        // every frame rather than once.
        Assert.Equal(1.65f, me.refs.movement.movementModifier);
        me.data.isInWater = false;
        PlayerLoop.RunFrame(0.02f);
        Assert.Equal(1f, me.refs.movement.movementModifier);
    }

    [Fact]
    public void TheFloraRingRevealsMushroomNamesInTheInventory()
    {
        Wear("Midsummer");
        GameObject mushroom = new("Mushroom");
        mushroom.AddComponent<Action_RandomMushroomEffect>().mushroomTypeIndex = 3;
        // Mushroom type 3 is mapped to effect 1, which the slot must show as HASTY SHROOM.
        MushroomManager.instance.mushroomEffects[3] = 1;
        InventoryItemUI slot = new GameObject("Slot").AddComponent<InventoryItemUI>();

        slot.SetItem(mushroom.AddComponent<Item>());
        Assert.Equal("HASTY SHROOM", slot.shownName);
        slot.SetItem(new GameObject("Rope").AddComponent<Item>());
        // An item without the mushroom action keeps its own name.
        Assert.Equal("Rope", slot.shownName);
    }

    [Fact]
    public void TheMushroomHatArmsAHighJumpAfterCrouching()
    {
        Character me = Wear("MushroomHat");
        me.data.isCrouching = true;
        // One crouched frame arms the jump. Releasing crouch and holding jump for 0.06 seconds
        // shows the raised impulse and stamina use while the jump is live.
        PlayerLoop.RunFrame(0.02f);
        me.data.isCrouching = false;
        me.input.jumpIsPressed = true;
        PlayerLoop.Run(0.06f);
        Assert.Equal(1100f, me.refs.movement.jumpImpulse);
        Assert.Equal(0.1f, me.refs.movement.jumpStaminaUsage);

        // After another 0.1 seconds both are back to 400 and 0.05. The jump sound and ClimbJump
        // have each been logged once.
        PlayerLoop.Run(0.1f);
        Assert.Equal(400f, me.refs.movement.jumpImpulse);
        Assert.Equal(0.05f, me.refs.movement.jumpStaminaUsage);
        Assert.Equal(1, Played("sound Mushroom Jump"));
        Assert.Equal(1, Played("ClimbJump"));
    }

    [Fact]
    public void TheWolfEarsPushHarderFarFromOthers()
    {
        Character me = Wear("WolfEars");
        // With the only other character fifty units away, five seconds give movement force 30 and
        // climb speed 5.35.
        Character other = Character.Spawn("Bandana", new Vector3(0, 0, 50));
        PlayerLoop.Run(5f);
        Assert.Equal(30f, me.refs.movement.movementForce);
        Assert.Equal(5.35f, me.refs.climbing.climbSpeed);

        // Moved to ten units away, the values return to 25 and 4 within a second.
        other.transform.position = new Vector3(0, 0, 10);
        PlayerLoop.Run(1f);
        Assert.Equal(25f, me.refs.movement.movementForce);
        Assert.Equal(4f, me.refs.climbing.climbSpeed);
    }

    [Fact]
    public void TheBingBongHatHealsWhileBingBongIsHeld()
    {
        Character me = Wear("BBHat");
        // The held object is a clone, so its name ends in (Clone). Healing still happens.
        Object.Instantiate(new GameObject("BingBong")).AddComponent<Item>().Interact(me);
        me.refs.afflictions.currentStatuses[(int)STATUS.Injury] = 0.1f;
        me.refs.afflictions.currentStatuses[(int)STATUS.Hunger] = 0.1f;
        // Over five seconds injury falls from 0.1 to 0.0875 while hunger is untouched, and the
        // sound plays once.
        PlayerLoop.Run(5f);

        Assert.Equal(0.0875f, me.refs.afflictions.currentStatuses[(int)STATUS.Injury], 4);
        Assert.Equal(0.1f, me.refs.afflictions.currentStatuses[(int)STATUS.Hunger]);
        Assert.Equal(1, Played("sound BingBong"));
    }

    [Fact]
    public void ThePumpkinHeadIsNeverAMobOrZombieTarget()
    {
        Character me = Wear("PumpkinHead");
        // The wearer and the new mob and zombie all sit at the origin, with the other character
        // five units ahead.
        Character other = Character.Spawn("Bandana", new Vector3(0, 0, 5));
        Mob mob = new GameObject("Mob").AddComponent<Mob>();
        MushroomZombie zombie = new GameObject("Zombie").AddComponent<MushroomZombie>();
        PlayerLoop.RunFrame(0.02f);
        // The mob picks the other character, not the wearer beside it. The zombie picks no one at
        // this distance.
        Assert.Equal(other, mob.target);
        Assert.Null(zombie.currentTarget);

        // Moved to one unit from the other character, the zombie targets that character and still
        // not the wearer.
        zombie.transform.position = new Vector3(0, 0, 4);
        PlayerLoop.RunFrame(0.02f);
        Assert.Equal(other, zombie.currentTarget);
    }

    [Fact]
    public void TheCowboyHatGivesARopeLauncherOneMoreUse()
    {
        Character me = Wear("CowboyHat");
        Item launcher = new GameObject("RopeShooter").AddComponent<Item>();
        Item rope = new GameObject("RopeSpool").AddComponent<Item>();
        launcher.Interact(me);
        rope.Interact(me);

        // Only the item named RopeShooter gains a use; the RopeSpool stays at zero.
        Assert.Equal(1, launcher.totalUses);
        Assert.Equal(0, rope.totalUses);
    }

    [Fact]
    public void TheClimbingHelmetShrinksSlideWhileClimbingWithoutSprint()
    {
        Character me = Wear("ClimbingHelmet");
        me.data.isClimbing = true;
        me.input.sprintIsPressed = true;
        PlayerLoop.RunFrame(0.02f);
        // While climbing with sprint held, slide stays at 1.
        Assert.Equal(1f, me.refs.climbing.playerSlide);

        me.input.sprintIsPressed = false;
        PlayerLoop.RunFrame(0.02f);
        // Without sprint, slide becomes 1/1.125, about 0.8889.
        Assert.Equal(1 / 1.125f, me.refs.climbing.playerSlide, 4);
    }

    [Fact]
    public void TheNapCapHoldsDrowsinessAndRagdollControlEachFrame()
    {
        Character me = Wear("SleepyGuyHat");
        // Drowsiness starts at 0 and ragdoll control at 1. One frame later they must read 0.15 and
        // 0.1.
        me.refs.afflictions.SetStatus(STATUS.Drowsy, 0);
        me.data.currentRagdollControll = 1;
        PlayerLoop.RunFrame(0.02f);

        Assert.Equal(0.15f, me.refs.afflictions.GetCurrentStatus(STATUS.Drowsy));
        Assert.Equal(0.1f, me.data.currentRagdollControll);
    }

    [Fact]
    public void TheArrowHatCursesAndBleedsEveryMinuteFromTwentySeconds()
    {
        Character me = Wear("ArrowHat");
        // Wearing sets the curse to 0.1 at once.
        Assert.Equal(0.1f, me.refs.afflictions.GetCurrentStatus(STATUS.Cursed));

        // 21.1 seconds after wearing, one bleed of 0.025 injury has landed, together with its
        // status effect entry.
        PlayerLoop.Run(20.5f, 0.5f);
        Assert.Equal(0.025f, me.refs.afflictions.GetCurrentStatus(STATUS.Injury));
        Assert.Equal(1, Played("AddStatusFX Injury 0.025"));
        // The arrow sound has played once by about 80 seconds after wearing, and a second time
        // within the next 1.5 seconds, about a minute apart.
        PlayerLoop.Run(59f, 0.5f);
        Assert.Equal(1, Played("sound Arrow"));
        PlayerLoop.Run(1.5f, 0.5f);
        Assert.Equal(2, Played("sound Arrow"));
    }

    [Fact]
    public void TheKnightHelmetMakesNoWeightWeighSomething()
    {
        Character me = Wear("KnightHelmet");

        // Weight reads 0.125 right after wearing, with nothing carried.
        Assert.Equal(0.125f, me.refs.afflictions.GetCurrentStatus(STATUS.Weight));
    }

    [Fact]
    public void TheStarboyHatKeepsOnlyTheWearerFromBeingPetrified()
    {
        Character me = Wear("StarboyHat");
        Character other = Character.Spawn("Bandana", new Vector3(0, 0, 5));
        // SetPetrify(true) is refused for the wearer only; the other character is petrified as
        // usual.
        me.data.SetPetrify(true);
        other.data.SetPetrify(true);

        Assert.False(me.data.petrified);
        Assert.True(other.data.petrified);
    }
}
