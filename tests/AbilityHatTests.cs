/*
 * Checks each hat that has an ability key. Each test wears the hat through Wear, sets up the
 * character's data or afflictions, and presses the configured key through Press. It then reads
 * back statuses, held items, afflictions, applied force and the shared GameLog. Cooldowns are read
 * only through the HUD bars. Cooling counts bars whose fill is below one, so a count equal to the
 * number of slots means every slot was spent and zero means none was. Played counts exact log
 * entries, so entry strings must match character for character.
 */
using System;
using System.Linq;
using Peak.Afflictions;
using UnityEngine;
using Xunit;
using STATUS = CharacterAfflictions.STATUSTYPE;

namespace CosmeticBuffs.Tests;

/// <summary>The hats with an ability key: the effect of the configured key and its cooldown.</summary>
public class AbilityHatTests : World
{
    /// <summary>
    /// Each hat is given a situation where its ability has nothing to act on: extra stamina already
    /// at 0.9, a Backpack held, and another character five units ahead. The test expects no bar
    /// cooling, stamina and held item unchanged, and a log holding only the ready sound from
    /// wearing. A press that does nothing must not spend the slot.
    /// </summary>
    [Theory]
    [InlineData("MedicHelmet")]
    [InlineData("ScoutmasterHat")]
    [InlineData("WizardHat")]
    [InlineData("MummyHat")]
    [InlineData("PlagueDoctor")]
    public void AnAbilityWithNothingToDoStartsNoCooldown(string hatName)
    {
        Character me = Wear(hatName);
        me.data.extraStamina = 0.9f;
        // Interact makes the backpack the current item, which must still be held after the press.
        new GameObject("Backpack").AddComponent<Backpack>().Interact(me);
        Character.Spawn("Bandana", new Vector3(0, 0, 5));
        Press();

        Assert.Equal(0, Cooling());
        Assert.Equal(0.9f, me.data.extraStamina);
        Assert.IsType<Backpack>(me.data.currentItem);
        // Comparing the whole list also proves that nothing else was logged, not even the hat's
        // own sound.
        Assert.Equal(new[] { "sound Ready" }, GameLog.Entries);
    }

    /// <summary>
    /// Injury 0.5 becomes 0.15 after one press, a drop of 0.35, compared to four decimal places to
    /// absorb float error.
    /// </summary>
    [Fact]
    public void TheMedicHelmetHealsInjury()
    {
        Character me = Wear("MedicHelmet");
        me.refs.afflictions.SetStatus(STATUS.Injury, 0.5f);
        Press();

        Assert.Equal(0.15f, me.refs.afflictions.GetCurrentStatus(STATUS.Injury), 4);
        Assert.Equal(1, Played("sound Medic"));
        Assert.Equal(1, Cooling());
    }

    [Fact]
    public void TheScoutmasterHatGivesExtraStamina()
    {
        Character me = Wear("ScoutmasterHat");
        Press();

        // Extra stamina starts at zero here, so 0.25 is the whole amount one press grants.
        Assert.Equal(0.25f, me.data.extraStamina);
        Assert.Equal(1, Cooling());
    }

    /// <summary>
    /// Cooking the held item spends the slot. Then one 0.1-second run with the heat visual effect
    /// enabled must bring the bar back to full. The effect is switched off right after that run, so
    /// only that window can trigger the refund.
    /// </summary>
    [Fact]
    public void TheChefHatCooksTheHeldItemAndTheHeatEffectRefundsItsCooldownOnce()
    {
        Character me = Wear("ChefHat");
        Item food = new GameObject("Food").AddComponent<Item>();
        food.Interact(me);
        Press();
        Assert.True(food.cooking.cooked);
        Assert.Equal(1, Cooling());

        GUIManager.instance.heatSVFX.enabled = true;
        PlayerLoop.Run(0.1f);
        GUIManager.instance.heatSVFX.enabled = false;
        Assert.Equal(0, Cooling());
    }

    /// <summary>
    /// The tags pick the potion family. A PocketItem becomes an item whose name starts with
    /// LPotion, and an item with no tags becomes SPotion.
    /// </summary>
    [Theory]
    [InlineData(Item.ItemTags.PocketItem, "LPotion")]
    [InlineData(Item.ItemTags.None, "SPotion")]
    public void TheWitchHatTurnsTheHeldItemIntoAPotion(Item.ItemTags tags, string potion)
    {
        Character me = Wear("WizardHat");
        Item held = new GameObject("Held").AddComponent<Item>();
        held.itemTags = tags;
        held.Interact(me);
        Press();

        // Unity's bool conversion of a destroyed object is false, so this proves the held item was
        // destroyed rather than renamed.
        Assert.False(held);
        Assert.StartsWith(potion, me.data.currentItem.name);
        // The new potion must be both the current item and the content of slot zero.
        Assert.Equal(me.data.currentItem, me.player.itemSlots[0]);
        Assert.Equal(1, Played("Curse SVFX Play"));
        Assert.Equal(1, Played("sound Witch"));
    }

    [Fact]
    public void TheCrownMakesTheWearerInvincible()
    {
        Character me = Wear("Crown");
        Press();

        // One press leaves exactly one affliction: an invincibility of 8.5 seconds bound to the
        // wearer.
        Affliction invincible = Assert.IsType<Affliction_Invincibility>(Assert.Single(me.refs.afflictions.afflictionList));
        Assert.Equal(8.5f, invincible.totalTime);
        Assert.Equal(me, invincible.character);
        Assert.Equal(1, Played("sound Invincibility"));
    }

    /// <summary>
    /// Goat has two ability slots and Antlers one, each with its own dash speed.
    /// </summary>
    [Theory]
    [InlineData("Goat", 2, 2250f)]
    [InlineData("Antlers", 1, 1500f)]
    public void TheGoatHatsDashFromEachSlotWhenGroundedAndMoving(string hatName, int slots, float dash)
    {
        Character me = Wear(hatName);
        me.data.worldMovementInput = new Vector3(0.5f, 0, 0.5f);
        me.data.isGrounded = false;
        // The first press is made while airborne and must add no force.
        Press();
        Assert.Equal(Vector3.zero, me.addedForce);

        me.data.isGrounded = true;
        // Once grounded, slots+1 presses are made, so the last one finds every slot cooling and
        // adds nothing.
        Press(slots + 1);
        // Each dash adds the input times the dash speed horizontally and -250 vertically. For
        // Goat: (0.5*2250, -250, 0.5*2250) * 2 = (2250, -500, 2250).
        Assert.Equal(new Vector3(0.5f * dash, -250, 0.5f * dash) * slots, me.addedForce);
        Assert.Equal(slots, Bars().Count);
        Assert.Equal(slots, Cooling());
        Assert.Equal(slots, Played("sound Goat"));
    }

    [Fact]
    public void TheRacingHelmetStacksTenBoostsSpentOnceTheWearerMoves()
    {
        Character me = Wear("Racing Helmet");
        // Twelve presses log only ten sounds, so the stack stops at ten. No affliction appears
        // while the wearer stands still.
        Press(12);
        Assert.Empty(me.refs.afflictions.afflictionList);
        Assert.Equal(10, Played("sound Racing"));

        me.data.worldMovementInput = new Vector3(0, 0, 1);
        // Moving forward for one 0.1-second run turns the stack into a single FasterBoi, with
        // speed modifier 1 and drowsiness 0.9 on end. After that, one bar is cooling.
        PlayerLoop.Run(0.1f);
        Affliction_FasterBoi boost = Assert.IsType<Affliction_FasterBoi>(Assert.Single(me.refs.afflictions.afflictionList));
        Assert.Equal(1f, boost.moveSpeedMod, 4);
        Assert.Equal(0.9f, boost.drowsyOnEnd, 4);
        Assert.Equal(1, Cooling());
    }

    [Fact]
    public void TheAstronautHelmetTiesABalloonFromEachOfThreeSlots()
    {
        Wear("SpaceHelmet White");
        // Four presses against three slots: the fourth must tie nothing.
        Press(4);

        // StartsWith counts the entries whatever follows the prefix.
        Assert.Equal(3, GameLog.Entries.Count(entry => entry.StartsWith("TieNewBalloon")));
        Assert.Equal(3, Cooling());
    }

    /// <summary>
    /// The wearer is fully passed out, with injury 0.9 and numbness. One press clears injury and
    /// every affliction and sets poison to 0.5.
    /// </summary>
    [Fact]
    public void TheMummyHatRevivesOnceAndPoisonEbbsAfterTwoMinutes()
    {
        Character me = Wear("MummyHat");
        me.data.fullyPassedOut = true;
        me.refs.afflictions.SetStatus(STATUS.Injury, 0.9f);
        me.refs.afflictions.AddAffliction(new Affliction_Numb());
        Press();
        Assert.Equal(0f, me.refs.afflictions.GetCurrentStatus(STATUS.Injury));
        Assert.Equal(0.5f, me.refs.afflictions.GetCurrentStatus(STATUS.Poison));
        Assert.Empty(me.refs.afflictions.afflictionList);

        me.refs.afflictions.SetStatus(STATUS.Injury, 0.9f);
        // After twenty more seconds a second press does nothing and injury stays 0.9, which shows
        // the revive is spent.
        PlayerLoop.Run(20f, 0.5f);
        Press();
        Assert.Equal(0.9f, me.refs.afflictions.GetCurrentStatus(STATUS.Injury));
        // About 121 seconds have passed since the revive, just over two minutes, so poison has
        // begun to fall into the 0.45 to 0.49 range.
        PlayerLoop.Run(101f, 0.5f);
        Assert.InRange(me.refs.afflictions.GetCurrentStatus(STATUS.Poison), 0.45f, 0.49f);
    }

    [Fact]
    public void ThePlagueDoctorInjuresTheCharacterInFrontAndTakesAVial()
    {
        Character me = Wear("PlagueDoctor");
        // The other character stands two units straight ahead of the wearer at the origin.
        Character other = Character.Spawn("Bandana", new Vector3(0, 0, 2));
        Press();

        Assert.Equal(0.175f, other.refs.afflictions.GetCurrentStatus(STATUS.Injury));
        Assert.Equal(0f, me.refs.afflictions.GetCurrentStatus(STATUS.Injury));
        // The vial is a copy of the registered prefab, so Instantiate appends (Clone) to its name.
        Assert.Equal("Stamina Vial(Clone)", me.data.currentItem.name);
        Assert.Equal(1, Cooling());
    }

    [Fact]
    public void TheDrinkingHatGivesASpeedBoostFromEachOfTwoSlots()
    {
        Character me = Wear("NumberOne");
        // Three presses against two slots: two FasterBoi afflictions of ten seconds each, and the
        // third press adds nothing.
        Press(3);

        Assert.Equal(2, me.refs.afflictions.afflictionList.Count);
        Assert.All(me.refs.afflictions.afflictionList, boost => Assert.Equal(10f, Assert.IsType<Affliction_FasterBoi>(boost).totalTime));
        Assert.Equal(2, Played("sound Drinking"));
    }

    [Fact]
    public void TheFlowerHatSuperJumps()
    {
        Wear("FlowerHat");
        Press();

        // The logged entry carries the argument passed to the super jump, 40.
        Assert.Equal(1, Played("DoSuperJump 40"));
        Assert.Equal(1, Cooling());
    }

    [Fact]
    public void TheSproutHandsTheWearerAMagicBean()
    {
        Character me = Wear("Sprout");
        Press();

        Assert.Equal("HatMagicBean(Clone)", me.data.currentItem.name);
        Assert.Equal(1, Cooling());
    }

    [Fact]
    public void TheJesterHatRollsOneOutcome()
    {
        Character me = Wear("JesterHat");
        // Stamina, hunger and injury all start at 0.5, so each possible roll leaves a distinct
        // trace. Healing clears both injury and hunger. Other rolls leave hunger at 1.5, 0.8 or
        // 0.2, or extra stamina at 0.2 or 0.85.
        me.data.extraStamina = 0.5f;
        me.refs.afflictions.SetStatus(STATUS.Hunger, 0.5f);
        me.refs.afflictions.SetStatus(STATUS.Injury, 0.5f);
        Press();

        float hunger = MathF.Round(me.refs.afflictions.GetCurrentStatus(STATUS.Hunger), 3);
        float stamina = MathF.Round(me.data.extraStamina, 3);
        bool healed = me.refs.afflictions.GetCurrentStatus(STATUS.Injury) == 0 && hunger == 0;
        // Exactly one of the six checks must hold, whichever outcome the roll picked. The values
        // are rounded to three places above so that float error cannot make a check miss.
        Assert.Equal(1, new[] { healed, hunger == 1.5f, hunger == 0.8f, hunger == 0.2f, stamina == 0.2f, stamina == 0.85f }.Count(outcome => outcome));
        Assert.Equal(1, Played("sound Jester"));
    }

    [Fact]
    public void TheLaurelGivesInvincibilityAndSpeedFromEachOfTwoSlots()
    {
        Character me = Wear("LaurelHat");
        // Three presses against two slots give invincibility then speed for each slot, in that
        // order, and the third press adds nothing.
        Press(3);

        Assert.Equal(new[] { typeof(Affliction_Invincibility), typeof(Affliction_FasterBoi), typeof(Affliction_Invincibility), typeof(Affliction_FasterBoi) },
            me.refs.afflictions.afflictionList.Select(affliction => affliction.GetType()));
        Assert.All(me.refs.afflictions.afflictionList, affliction => Assert.Equal(2f, affliction.totalTime));
    }

    [Fact]
    public void TheGothicHatNumbsTheScreenAndTheKeyLiftsItForFiveSeconds()
    {
        Character me = Wear("GothicHat");
        // Adding numbness while wearing must leave the affliction list empty. The HUD image at
        // that path must show the tinted color instead.
        me.refs.afflictions.AddAffliction(new Affliction_Numb());
        Assert.Empty(me.refs.afflictions.afflictionList);
        Assert.Equal(new UnityEngine.Color(0.35f, 0.215f, 0.35f, 1f), GUIManager.instance.transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<UnityEngine.UI.Image>().color);

        // The press lifts the effect. After 4.9 seconds in total the log holds StartNumb from
        // wearing, the ready sound and StopNumb.
        Press();
        PlayerLoop.Run(4.8f);
        Assert.Equal(new[] { "StartNumb", "sound Ready", "StopNumb" }, GameLog.Entries);
        // 5.1 seconds after the press, StartNumb has been logged again.
        PlayerLoop.Run(0.2f);
        Assert.Equal("StartNumb", GameLog.Entries.Last());
    }
}
