/*
 * Gives each hat component its effect on the local character. Passive hats derive from HatBase and
 * either scale movement, climbing or affliction fields once in Start, so the change compounds with
 * whatever value is already there, or overwrite fields on every Update, FixedUpdate or repeating
 * Invoke. Ability hats derive from HatAbility and implement RunAbility, usually writing cdMax into
 * a cd slot after acting. Several ability hats build an affliction template in the constructor,
 * bind its character in StartUp, and add a Copy of it on each use, so the template keeps its
 * starting values. Sounds come from Plugin.audClips by index, and spawned items come from Plugin
 * prefab references.
 */
using Peak.Afflictions;
using Photon.Pun;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CosmeticBuffs
{
    public class FloraRingHat : HatBase
    {
        public void Start()
        {
            // slideDeceleration is assigned rather than scaled, so any earlier value is replaced,
            // while climbSpeed is multiplied and compounds, e.g. 4 becomes 5.
            localPlayer.refs.vineClimbing.slideDeceleration = 1f;
            localPlayer.refs.vineClimbing.climbSpeed *= 1.25f;
        }
    }

    /// <summary>
    /// Crouching arms a short high-jump window. While the window is open the jump impulse is 1100
    /// instead of 400, and the stamina cost doubles.
    /// </summary>
    public class MushroomHat : HatBase
    {
        private bool didSFX = false;
        private float buffer = 0f;
        public void Update()
        {
            if (localPlayer.data.isCrouching)
            {
                // Clearing the flag here lets each new crouch play the jump cue once more.
                didSFX = false;

                // buffer is refilled on every crouching frame, so it only starts counting down
                // once the crouch ends, which leaves about 0.13 seconds to jump.
                buffer = 0.13f;
            }

            if (buffer > 0)
            {
                // Both jump fields are written on every frame, so any other change to jumpImpulse
                // or jumpStaminaUsage is overwritten while this hat is active.
                localPlayer.refs.movement.jumpImpulse = 1100;
                localPlayer.refs.movement.jumpStaminaUsage = 0.1f;

                buffer -= Time.deltaTime;
            }

            else
            {
                localPlayer.refs.movement.jumpStaminaUsage = 0.05f;

                localPlayer.refs.movement.jumpImpulse = 400;
            }

            // The UI cue and sound fire at most once per window, because didSFX stays true until
            // the next crouch.
            if (buffer > 0 && localPlayer.input.jumpIsPressed 
                && !didSFX)
            {
                GUIManager.instance.ClimbJump();
                PlaySound(Plugin.audClips[2]);
                didSFX = true;
            }
        }
    }

    /// <summary>
    /// Each climbing mode gets the same 1.75 factor on speed and on stamina use. Sprinting trades
    /// 1.6 times the speed for 1.85 times the stamina.
    /// </summary>
    public class SpeedrunHat : HatBase
    {
        public void Start()
        {
            localPlayer.refs.movement.sprintMultiplier *= 1.6f;
            localPlayer.refs.movement.sprintStaminaUsage *= 1.85f;
            
            localPlayer.refs.climbing.climbSpeed *= 1.75f;
            localPlayer.refs.climbing.maxStaminaUsage *= 1.75f;
            localPlayer.refs.climbing.minStaminaUsage *= 1.75f;
            
            localPlayer.refs.vineClimbing.climbSpeedMod *= 1.75f;
            localPlayer.refs.vineClimbing.staminaUsage *= 1.75f;

            localPlayer.refs.ropeHandling.climbSpeedMod *= 1.75f;
            localPlayer.refs.ropeHandling.staminaUsage *= 1.75f;
        }
    }

    public class ScoutmasterHat : HatAbility
    {
        protected override int cdMax => 300;

        public override void RunAbility(int which)
        {
            // Only below 0.9 extra stamina do the grant, the cooldown and the sound happen, so
            // pressing while nearly full costs nothing.
            if(localPlayer.data.extraStamina < 0.9f) 
            {
                localPlayer.AddExtraStamina(0.25f);
                cd[0] = cdMax;

                PlaySound(Plugin.audClips[3]);
            }
        }
    }

    public class NarutoHat : HatBase
    {
        public void Start()
        {
            localPlayer.refs.movement.sprintMultiplier *= 1.35f;
        }
    }

    public class ChefHat : HatAbility
    {
        protected override int cdMax => 160;

        /// <summary>
        /// Allows one early cooldown reset per use. RunAbility sets it, and FixedUpdate clears it
        /// after resetting.
        /// </summary>
        private bool noResetYet = true;

        public override void RunAbility(int which)
        {
            if (localPlayer.data.currentItem != null) 
            {
                localPlayer.data.currentItem.cooking.FinishCooking();

                cd[0] = cdMax;
                noResetYet = true;
            }
        }

        public void FixedUpdate()
        {
            // If the heat screen effect is active while the cooldown runs, the cooldown is reset
            // once, freeing the ability again. The flag then blocks further resets until the next
            // use.
            if (noResetYet && cd[0] > 0 && GUIManager.instance.heatSVFX.isActiveAndEnabled)
            {
                ResetCD(0);
                noResetYet = false;
            }
        }
    }

    public class WitchHat : HatAbility
    {
        protected override int cdMax => 75;

        /// <summary>
        /// A new generator is seeded from the whole second of Time.time on each access, so draws
        /// within the same second give the same value.
        /// </summary>
        private System.Random rng => new System.Random((int)Time.time);
        private Transform hip => localPlayer.refs.hip.transform;

        public override void RunAbility(int which)
        {
            // Backpacks are excluded, so the ability does nothing while one is held.
            if(localPlayer.data.currentItem != null && localPlayer.data.currentItem is not Backpack) 
            {
                // The held item is destroyed over the network and its slot emptied before the
                // replacement potion is made.
                PhotonNetwork.Destroy(localPlayer.data.currentItem.gameObject);
                localPlayer.player.EmptySlot(localPlayer.refs.items.currentSelectedSlot);

                // Items whose tags equal PocketItem yield one of three big potions (Next(3) gives
                // 0 to 2). Anything else yields one of six little ones (Next(6) gives 0 to 5).
                if(localPlayer.data.currentItem.itemTags == Item.ItemTags.PocketItem)
                {
                    int rn = rng.Next(3);

                    // The potion spawns one unit ahead of the hip and is passed to the wearer
                    // through Interact.
                    GameObject potnInstance = 
                        PhotonNetwork.InstantiateItem(Plugin.bigPotionPrefabs[rn].name, 
                        hip.position + hip.forward, Quaternion.identity);

                    potnInstance.GetComponent<Item>().Interact(localPlayer);
                }

                else
                {
                    int rn = rng.Next(6);

                    GameObject potnInstance = 
                        PhotonNetwork.InstantiateItem(Plugin.lilPotionPrefabs[rn].name, 
                        hip.position + hip.forward, Quaternion.identity);

                    potnInstance.GetComponent<Item>().Interact(localPlayer);
                }

                GUIManager.instance.curseSVFX.Play();

                PlaySound(Plugin.audClips[4]);

                cd[0] = cdMax;
            }
        }
    }

    public class WolfHat : HatBase 
    {
        private bool away = false;

        public void Start()
        {
            // CheckDistance first runs after 5 seconds and then every second. Unity finds it by
            // this name string.
            InvokeRepeating("CheckDistance", 5, 1);
        }

        private void CheckDistance() 
        {
            // away is recomputed from scratch on each run. It turns true if any other character's
            // hip is at least 45 units from the wearer's; with no other characters it stays false.
            away = false;

            foreach(Character ch in Character.AllCharacters) 
            {
                if (ch != localPlayer) 
                {
                    if (Vector3.Distance(ch.refs.hip.transform.position,
                        localPlayer.refs.hip.transform.position) >= 45) 
                    { 
                        away = true;
                    }
                }
            }

            if (away)
            {
                // These values are assigned rather than scaled, so any earlier scaling of
                // movementForce or climbSpeed is replaced every second.
                localPlayer.refs.movement.movementForce = 30;
                localPlayer.refs.climbing.climbSpeed = 5.35f;
            }
            else
            {
                localPlayer.refs.movement.movementForce = 25;
                localPlayer.refs.climbing.climbSpeed = 4;
            }
        }
    }

    public class CrownHat : HatAbility
    {
        protected override int cdMax => 255;

        /// <summary>
        /// A template lasting 8.5 seconds; StartUp binds it to the wearer before RunAbility adds
        /// copies of it.
        /// </summary>
        private Affliction_Invincibility invi;
        
        public CrownHat()
        {
            invi = new Affliction_Invincibility()
            {
                isFromMilk = false,

                totalTime = 8.5f,
                timeElapsed = 0,

                isFromAmulet = false
            };
        }

        public override void StartUp()
        {
            invi.character = localPlayer.GetComponent<Character>();
        }

        public override void RunAbility(int which)
        {
            // Adding a copy leaves the template's timeElapsed at 0 for the next use.
            localPlayer.refs.afflictions.AddAffliction(invi.Copy(), false);

            PlaySound(Plugin.audClips[10]);

            cd[0] = cdMax;
        }
    }

    public class GoatHat : HatAbility 
    {
        protected override int cdMax => 20;

        /// <summary>
        /// At their default of 1 these factors leave speed unchanged; other values scale the fields
        /// once in StartUp.
        /// </summary>
        public float sprintSpd = 1f;
        public float walkSpd = 1f;
        public float dashSpd = 2000f;

        public override void StartUp()
        {
            localPlayer.refs.movement.sprintMultiplier *= sprintSpd;
            localPlayer.refs.movement.movementModifier *= walkSpd;
        }

        public override void RunAbility(int which)
        {
            // The dash needs ground contact and nonzero input on both axes, so purely forward or
            // purely sideways input does nothing.
            if (localPlayer.data.isGrounded && localPlayer.data.worldMovementInput.x != 0 && localPlayer.data.worldMovementInput.z != 0)
            {
                localPlayer.refs.movement.TryJumpOffVineOrRope();

                float x = localPlayer.data.worldMovementInput.x;
                x *= dashSpd;

                float z = localPlayer.data.worldMovementInput.z;
                z *= dashSpd;

                // Input scaled by dashSpd becomes horizontal force with a fixed downward part,
                // e.g. x 0.5 and z 0.5 give (1000, -250, 1000).
                Vector3 dir = new Vector3(x, -250, z);

                localPlayer.RPCA_AddForceToBodyPart(BodypartType.Hip, Vector3.zero, dir);
                
                PlaySound(Plugin.audClips[5]);

                // The cooldown is started only when the slot is already at or below 0.
                if (cd[which] <= 0) cd[which] = cdMax;
            }
        }
    }

    public class VisorHat : HatBase 
    {
        public void Start()
        {
            // Charge time drops to 67 percent, while both throw force bounds double.
            localPlayer.refs.items.throwChargeTime *= 0.67f;
            localPlayer.refs.items.maxThrowForce *= 2;
            localPlayer.refs.items.minThrowForce *= 2;
        }

        public void FixedUpdate()
        {
            // Heat is capped at 0.5 on each physics step rather than blocked, so it can still rise
            // up to that level.
            if (localPlayer.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Heat) > 0.50f) 
            {
                localPlayer.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Heat, 0.50f);
            }
        }
    }

    public class CowboyHat : HatBase 
    {
        public void Start()
        {
            localPlayer.refs.ropeHandling.staminaUsageUp *= 0.60f;
            localPlayer.refs.ropeHandling.climbSpeed *= 1.40f;
        }
    }

    public class IceClimbHat : HatBase 
    {
        public void Start()
        {
            // Heat recovery slows: its cooldown is 1.5 times longer, and it recovers 90 percent as
            // much per second.
            localPlayer.refs.afflictions.hotReductionCooldown *= 1.5f;
            localPlayer.refs.afflictions.hotReductionPerSecond *= 0.9f;
        }

        public void Update() 
        {
            // Cold is zeroed on every frame it is above 0.
            if(localPlayer.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Cold) > 0) 
            {
                localPlayer.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Cold, 0);
            }
        }
    }

    public class BingBongHat : HatBase
    {
        public void Start()
        {
            // Heal first runs after 5 seconds and then every 3.5 seconds.
            InvokeRepeating("Heal", 5, 3.5f);
        }

        public void Heal()
        {
            if (localPlayer.data.currentItem && localPlayer.data.currentItem.name == "BingBong(Clone)")
            {
                bool playSFX = false;

                // Indices 0 to 14 of currentStatuses are read, so that array needs at least 15
                // entries; the listed cases are never lowered.
                for (int i = 0; i < 15; i++)
                { 
                    bool cond;

                    switch (i) 
                    {
                        case 1:
                        case 5:
                        case 7:
                        case 9:
                        case 11:
                        case 12:
                            cond = false;
                            break;

                        default:
                            cond = localPlayer.refs.afflictions.currentStatuses[i] > 0;
                            break;
                    }

                    if(cond)
                    {
                        playSFX = true;

                        // Each other positive status drops by 0.0125 and is clamped at 0, e.g.
                        // 0.01 becomes 0 rather than -0.0025.
                        localPlayer.refs.afflictions.currentStatuses[i] = 
                            Math.Max(localPlayer.refs.afflictions.currentStatuses[i] - 0.0125f, 0);
                    }
                }

                // The sound plays once per tick if any status was lowered.
                if (playSFX) PlaySound(Plugin.audClips[6]);
            }
        }
    }

    public class RacingHat : HatAbility 
    {
        protected override int cdMax => 60;

        private Affliction_FasterBoi speed;
        private int count = 0;

        public RacingHat() 
        {
            speed = new Affliction_FasterBoi()
            {
                timeElapsed = 0,

                climbDelay = 3,
                drowsyOnEnd = 0.05f,
                climbSpeedMod = 0,
                moveSpeedMod = 0,
                totalTime = 5
            };

            count = 0;
        }

        public override void StartUp()
        {
            speed.character = localPlayer;
        }

        public override void RunAbility(int which)
        {
            // Each of up to 10 presses adds 0.3 to climb speed and 0.1 to move speed and raises
            // the drowsy cost. drowsyOnEnd is 0.05 after 2 presses, 0.2 after 5, 0.5 after 8 and
            // 0.9 after 10, when the speed mods reach 3 and 1.
            if (count < 10)
            {
                count++;

                speed.climbSpeedMod += 0.3f;
                speed.moveSpeedMod += 0.1f;

                switch (count)
                {
                    case 3:
                    case 4:
                    case 5:
                        speed.drowsyOnEnd += 0.05f;
                        break;

                    case 6:
                    case 7:
                    case 8:
                        speed.drowsyOnEnd += 0.1f;
                        break;

                    case 9:
                    case 10:
                        speed.drowsyOnEnd += 0.2f;
                        break;
                }

                PlaySound(Plugin.audClips[8]);
            }
        }

        public void FixedUpdate()
        {
            // Charges are released on the first physics step with any movement input. A copy is
            // applied, the template is rebuilt with its base values, count is cleared and the
            // cooldown is set.
            if (count > 0 && localPlayer.data.worldMovementInput != new Vector3(0, 0, 0))
            {
                localPlayer.refs.afflictions.AddAffliction(speed.Copy(), false);

                speed = new Affliction_FasterBoi()
                {
                    timeElapsed = 0,
                    
                    climbDelay = 3, 
                    drowsyOnEnd = 0.05f, 
                    climbSpeedMod = 0, 
                    moveSpeedMod = 0, 
                    totalTime = 5
                };

                count = 0;

                cd[0] = cdMax;
            }
        }
    }

    public class AstronautHat : HatAbility
    {
        protected override int cdMax => 300;

        public override void StartUp()
        {
            localPlayer.refs.balloons.balloonFloatAmount *= 1.1f;

            AddUse();
            AddUse();
        }

        public override void RunAbility(int which)
        {
            // The seed is the whole second of Time.time times 100, so it changes once per second;
            // Next(7) picks 0 to 6.
            localPlayer.refs.balloons.TieNewBalloon(new System.Random((int)Time.time * 100).Next(7));

            cd[which] = cdMax;
        }
    }

    public class MummyHat : HatAbility 
    {
        protected override int cdMax => 10;

        /// <summary>
        /// Spaces the poison drain into 2-second steps.
        /// </summary>
        private float redTime = 0f;

        private bool AlreadyUsed = false;

        public void FixedUpdate()
        {
            // After the single revive the cooldown is held at cdMax forever, so the bar stays used.
            if (AlreadyUsed) cd[0] = cdMax;

            // After 120 seconds with no new incremental poison, 0.0125 poison is removed every 2
            // seconds, e.g. 0.1 poison is gone after 8 steps, about 16 seconds.
            if (redTime <= 0 &&
                Time.time - localPlayer.refs.afflictions.LastAddedIncrementalStatus(CharacterAfflictions.STATUSTYPE.Poison) >= 120)
            {
                localPlayer.refs.afflictions.SubtractStatus(CharacterAfflictions.STATUSTYPE.Poison, 0.0125f, false, true);
                redTime = 2;
            }

            if(redTime > 0) redTime -= Time.deltaTime;
        }

        public override void RunAbility(int which)
        {
            // Works once, only for a wearer who is fully passed out, not dead and below 0.5
            // poison. It clears every affliction and status and then adds 0.5 poison, so the
            // wearer returns carrying that poison.
            if(localPlayer.data.fullyPassedOut && !localPlayer.data.dead
                && localPlayer.refs.afflictions.currentStatuses[(int)CharacterAfflictions.STATUSTYPE.Poison] < 0.5f 
                && !AlreadyUsed)
            {
                localPlayer.refs.afflictions.ClearAllAfflictions();

                localPlayer.refs.afflictions.ClearAllStatus(true, true);

                localPlayer.refs.afflictions.AddStatus(CharacterAfflictions.STATUSTYPE.Poison, 0.5f, false, true, true, false, false);
                
                GUIManager.instance.curseSVFX.Play(1f, true);

                AlreadyUsed = true;
            }
        }
    }

    public class PlagueDoctorHat : HatAbility
    {
        protected override int cdMax => 180;

        private GameObject hip => localPlayer.refs.hip.gameObject;

        public override void RunAbility(int which)
        {
            // Needs a conscious wearer with rocketActive false and another character found by
            // PlayerRaycast.
            if (localPlayer.data.fullyConscious 
                && !localPlayer.refs.movement.rocketActive
                && PlayerRaycast(out IInteractible inter)) 
            {
                if(inter is CharacterInteractible target) 
                {
                    // The target gains 0.175 injury, and a vial spawns one unit ahead of the
                    // wearer's hip and is passed to the wearer through Interact.
                    target.character.refs.afflictions.AddStatus(CharacterAfflictions.STATUSTYPE.Injury, 0.175f, true, true, true, false, false);

                    GameObject vial = PhotonNetwork.InstantiateItem(Plugin.vialPrefab.name,
                        hip.transform.position + hip.transform.forward, Quaternion.identity);

                        vial.GetComponent<Item>().Interact(localPlayer);

                    cd[0] = cdMax;
                }
            }
        }

        private static bool PlayerRaycast(out IInteractible? result)
        {
            Transform cam = MainCamera.instance.transform;
            // Up to 100 hits are kept, and SphereCastNonAlloc returns how many slots it filled.
            RaycastHit[] hits = new RaycastHit[100];

            float closest = 1000f;

            // A sphere of radius 0.5 starts one unit ahead of the camera and travels 2 units
            // forward over all physical layers, trigger colliders included.
            int hitCount = Physics.SphereCastNonAlloc(cam.position + cam.forward, 0.5f, cam.forward, hits, 2f,
                HelperFunctions.GetMask(HelperFunctions.LayerType.AllPhysical), QueryTriggerInteraction.Collide);

            for (int i = 0; i < hitCount; i++)
            {
                RaycastHit hit = hits[i];
                IInteractible component = hit.collider.GetComponentInParent<IInteractible>();

                // The first hit in array order whose parent holds a CharacterInteractible for
                // someone other than the wearer is returned at once.
                if (hit.distance <= closest && component is CharacterInteractible target && target.character != localPlayer)
                {
                    closest = hit.distance;
                    result = component;
                    return true;
                }
            }

            result = null;
            return false;
        }
    }

    public class ClimbingHat : HatBase
    {
        public void Start()
        {
            localPlayer.refs.climbing.climbSpeed *= 1.10f;
        }

        public void Update()
        {
            if (localPlayer.data.isClimbing && !localPlayer.input.sprintIsPressed) 
            { 
                // Each frame of climbing without sprint divides playerSlide by 1.125, e.g. 1
                // becomes about 0.89 and then 0.79, so the total reduction depends on frame rate.
                localPlayer.refs.climbing.playerSlide = localPlayer.refs.climbing.playerSlide / 1.125f;
            }
        }
    }

    public class DrinkingHat : HatAbility
    {
        private Affliction_FasterBoi speed; 
        protected override int cdMax => 345;

        public DrinkingHat() 
        {
            // The template gives move and climb boosts over 10 seconds with a 0.3 drowsy cost at
            // the end; StartUp sets character again to the wearer.
            speed = new Affliction_FasterBoi()
            {
                character = localPlayer,

                timeElapsed = 0,
                totalTime = 10,

                drowsyOnEnd = 0.3f,
                climbSpeedMod = 1.5f,
                moveSpeedMod = 0.65f,
            };
        }

        public override void StartUp()
        {
            speed.character = localPlayer;

            AddUse();
        }

        public override void RunAbility(int which)
        {
            localPlayer.refs.afflictions.AddAffliction(speed.Copy());

            PlaySound(Plugin.audClips[11]);

            cd[which] = cdMax;
        }
    }

    public class FairyHat : HatAbility 
    {
        protected override int cdMax => 80;

        public override void RunAbility(int which)
        {
            localPlayer.refs.movement.DoSuperJump(40, 1.25f, 3, 1.25f);

            cd[0] = cdMax;
        }
    }

    public class SproutHat : HatAbility 
    {
        protected override int cdMax => 350;

        private GameObject hip => localPlayer.refs.hip.gameObject;

        public override void RunAbility(int which)
        {
            // InstantiateItemRoom is used here, unlike the other spawning hats. The bean is then
            // passed to the wearer through Interact.
            GameObject item = PhotonNetwork.InstantiateItemRoom(Plugin.magicBeanPrefab.name,
                    hip.transform.position + hip.transform.forward, Quaternion.identity);

            item.GetComponent<Item>().Interact(localPlayer);

            cd[0] = cdMax;
        }
    }

    public class WeirdHat : HatBase 
    {
        public void Start()
        {
            // The chained assignment sets both the poison and the spores reduction cooldowns to 7.
            localPlayer.refs.afflictions.poisonReductionCooldown =
                localPlayer.refs.afflictions.sporesReductionCooldown = 7;
        }
    }

    public class JesterHat : HatAbility 
    {
        protected override int cdMax => 1;

        /// <summary>
        /// The seed is Time.time in hundredths of a second, so it changes every hundredth.
        /// </summary>
        private System.Random rng => new System.Random((int)(Time.time * 100));

        public override void RunAbility(int which)
        {
            if (localPlayer.data.fullyConscious) 
            {
                // One draw picks the outcome, and the bands are cumulative, e.g. r 0.3 fails the
                // 0.25 test and lands in the heal band.
                float r = (float)rng.NextDouble();

                if (r <= 0.01) // 1% chance for perfect heal
                { 
                    localPlayer.refs.afflictions.ClearAllStatus(true, true);
                }

                else if (r <= 0.05) // 4% chance for damage equal to full Hunger bar
                {
                    localPlayer.refs.afflictions.AddStatus(CharacterAfflictions.STATUSTYPE.Hunger, 1, 
                        false, true, true, true, false);
                }

                else if (r <= 0.25) // 20% chance for damage equal to 1/3 of Hunger bar
                {
                    localPlayer.refs.afflictions.AddStatus(CharacterAfflictions.STATUSTYPE.Hunger, 0.3f, 
                        false, true, true, true, false);
                }

                else if (r <= 0.4) // 15% chance to heal
                {
                    localPlayer.refs.afflictions.SubtractStatus(CharacterAfflictions.STATUSTYPE.Hunger, 0.3f, 
                        false, false);
                }

                else if (r <= 0.7) // 30% to tire you out slightly
                {
                    localPlayer.data.extraStamina = Math.Max(localPlayer.data.extraStamina - 0.3f, 0);
                }

                else // 30% chance for extra stamina
                {
                    // Extra stamina is clamped to 1 here and to 0 above, e.g. 0.8 plus 0.35 gives
                    // 1.
                    localPlayer.data.extraStamina = Math.Min(localPlayer.data.extraStamina + 0.35f, 1);
                }

                PlaySound(Plugin.audClips[7]);

                cd[0] = cdMax;
            }
        }
    }

    public class NapCapHat : HatBase 
    {
        public void Update()
        {
            // Drowsy is pinned to 0.15 and ragdoll control to 0.10 on every frame, overriding any
            // other change to them.
            localPlayer.refs.afflictions.currentStatuses[(int)CharacterAfflictions.STATUSTYPE.Drowsy] = 0.15f;
            localPlayer.data.currentRagdollControll = 0.10f;
        }
    }

    public class ArrowHat : HatBase 
    {
        /// <summary>
        /// Starting at 20 makes the first bleed come after 20 seconds; later bleeds come every 60.
        /// </summary>
        private float sinceBleed = 20;

        public void Start()
        {
            localPlayer.refs.afflictions.currentStatuses[(int)CharacterAfflictions.STATUSTYPE.Cursed] = 0.10f;
        }

        public void Update()
        {
            if (sinceBleed <= 0)
            {
                // Injury is written straight into currentStatuses, so AddStatus and its prefixes
                // are not involved, and the status effect is shown through a separate AddStatusFX
                // call.
                localPlayer.refs.afflictions.currentStatuses[(int)CharacterAfflictions.STATUSTYPE.Injury] += 0.025f;

                GUIManager.instance.AddStatusFX(CharacterAfflictions.STATUSTYPE.Injury, 0.025f);

                PlaySound(Plugin.audClips[9]);

                sinceBleed = 60;
            }

            else sinceBleed -= Time.deltaTime;
        }
    }

    public class LaurelHat : HatAbility 
    {
        protected override int cdMax => 200;

        /// <summary>
        /// Both templates last 2 seconds, are bound to the wearer in StartUp, and are added
        /// together as copies on each use.
        /// </summary>
        private Affliction_Invincibility invi;
        private Affliction_FasterBoi speed;

        public LaurelHat()
        {
            invi = new Affliction_Invincibility()
            {
                isFromMilk = false,

                totalTime = 2,
                timeElapsed = 0,

                isFromAmulet = false,
            };

            speed = new Affliction_FasterBoi()
            {
                moveSpeedMod = 0.4f,
                climbSpeedMod = 0.5f,

                drowsyOnEnd = 0,

                totalTime = 2,
                timeElapsed = 0,

                climbDelay = 3
            };
        }

        public override void StartUp()
        {
            invi.character = localPlayer;
            speed.character = localPlayer;

            AddUse();
        }

        public override void RunAbility(int which)
        {
            localPlayer.refs.afflictions.AddAffliction(invi.Copy());
            localPlayer.refs.afflictions.AddAffliction(speed.Copy());

            PlaySound(Plugin.audClips[10]);

            cd[which] = cdMax;
        }
    }

    public class KnightHat : HatBase 
    {
        public void Start()
        {
            // Weight is zeroed once in Start; later weight gains are not held at 0.
            localPlayer.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Weight, 0f);
        }
    }

    public class FrogHat : HatBase 
    {
        public void Start()
        {
            // jumpImpulse is set outright to 600, while sprint-jump stamina is scaled to 90
            // percent.
            localPlayer.refs.movement.jumpImpulse = 600;
            localPlayer.refs.movement.jumpStaminaUsageSprinting *= 0.9f;

            localPlayer.data.lastFroggedTime = 2000000000;
        }
    }

    public class GothicHat : HatAbility 
    {
        protected override int cdMax => 210;

        public override void StartUp()
        {
            // The path GetChild(0).GetChild(1) under GUIManager relies on its child order. The
            // Images of that object's first two children are recolored.
            Transform sv = GUIManager.instance.transform.GetChild(0).GetChild(1);

            sv.GetChild(0).GetComponent<Image>().color = new Color(0.15f, 0.075f, 0.125f, 1f);
            sv.GetChild(1).GetComponent<Image>().color = new Color(0.35f, 0.215f, 0.35f, 1f);

            // Numbness starts at StartUp and stays on, except during the 5 seconds after each use.
            GUIManager.instance.StartNumb();
        }

        public override void RunAbility(int which)
        {
            GUIManager.instance.StopNumb();

            // Invoke looks NumbAgain up by name, so renaming that method stops numbness from
            // returning.
            Invoke("NumbAgain", 5);

            cd[0] = cdMax;
        }

        public void NumbAgain()
        {
            GUIManager.instance.StartNumb();
        }
    }
}
