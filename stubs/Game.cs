// Stand-in for the game that loads the plug-in (its global classes and Peak.Afflictions). It is not
// the game: plain classes with the fields the hats read and write at ordinary starting values, and
// methods whose plain bodies leave a trace, in a field or in GameLog. Character.Spawn and
// GUIManager.Create let the host set a world going.
using System;
using System.Collections.Generic;
using System.Linq;
using Peak.Afflictions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>What the stand-ins' effects, sounds and moves left behind, in order.</summary>
public static class GameLog
{
    public static readonly List<string> Entries = new();

    public static void Add(string entry) => Entries.Add(entry);
}

public enum BodypartType { Hip }

public class Character : MonoBehaviour
{
    public static Character localCharacter;
    public static List<Character> AllCharacters = new();

    public CharacterRefs refs = new();
    public CharacterData data = new();
    public CharacterInput input = new();
    public Player player = new();
    public bool IsGhost;
    public Vector3 addedForce;

    public void AddExtraStamina(float add) => data.extraStamina += add;

    public void RPCA_AddForceToBodyPart(BodypartType bodypartType, Vector3 position, Vector3 force) => addedForce += force;

    /// <summary>
    /// For the host: a character at a position wearing the named hat among a few others, with a
    /// hip, a voice as its third child, a collider and an interactible. The first is the local one.
    /// </summary>
    public static Character Spawn(string hatName, Vector3 position)
    {
        GameObject body = new("Character");
        body.transform.position = position;
        Character character = body.AddComponent<Character>();
        character.refs.hip = Part("Hip", body.transform);
        Transform hats = Part("Hats", body.transform);
        character.refs.customization.refs.playerHats = new[] { "Fedora", "CrabHat", hatName }.Distinct().Select(name =>
        {
            Transform hat = Part(name, hats);
            hat.gameObject.SetActive(name == hatName);
            return hat.gameObject.AddComponent<Renderer>();
        }).ToArray();
        Part("Voice", body.transform).gameObject.AddComponent<AudioSource>();
        body.AddComponent<Collider>();
        body.AddComponent<CharacterInteractible>().character = character;

        AllCharacters.RemoveAll(other => !other);
        AllCharacters.Add(character);
        if (!localCharacter) localCharacter = character;
        return character;
    }

    private static Transform Part(string name, Transform parent)
    {
        Transform part = new GameObject(name).transform;
        part.parent = parent;
        return part;
    }
}

public class CharacterRefs
{
    public CharacterMovement movement = new();
    public CharacterClimbing climbing = new();
    public CharacterVineClimbing vineClimbing = new();
    public CharacterRopeHandling ropeHandling = new();
    public CharacterAfflictions afflictions = new();
    public CharacterItems items = new();
    public CharacterBalloons balloons = new();
    public CharacterCustomization customization = new();
    public Transform hip;
}

public class CharacterData
{
    public float lastFroggedTime;
    public bool isInWater;
    public bool isCrouching;
    public bool isGrounded = true;
    public bool isClimbing;
    public bool fullyConscious = true;
    public bool fullyPassedOut;
    public bool dead;
    public bool petrified;
    public float extraStamina;
    public float currentRagdollControll = 1f;
    public Vector3 worldMovementInput;
    public Item currentItem;

    public void SetPetrify(bool value) => petrified = value;
}

public class CharacterInput
{
    public bool jumpIsPressed;
    public bool sprintIsPressed;
}

public class Player
{
    public Item[] itemSlots = new Item[3];

    public void EmptySlot(int slot) => itemSlots[slot] = null;
}

public class CharacterMovement
{
    public float movementModifier = 1f;
    public float sprintMultiplier = 1f;
    public float sprintStaminaUsage = 1f;
    public float movementForce = 25f;
    public float drag = 0.85f;
    public float rocketDrag = 0.95f;
    public float gravityCurveSpeed = 1f;
    public float maxGravity = -100f;
    public float jumpImpulse = 400f;
    public float jumpStaminaUsage = 0.05f;
    public float jumpStaminaUsageSprinting = 0.1f;
    public bool rocketActive;

    public void TryJumpOffVineOrRope() => GameLog.Add("TryJumpOffVineOrRope");

    public void DoSuperJump(float force, float duration, float staminaCost, float gravityScale) => GameLog.Add($"DoSuperJump {force}");
}

public class CharacterClimbing
{
    public float climbSpeed = 4f;
    public float maxStaminaUsage = 1f;
    public float minStaminaUsage = 1f;
    public float playerSlide = 1f;
}

public class CharacterVineClimbing
{
    public float climbSpeed = 1f;
    public float climbSpeedMod = 1f;
    public float staminaUsage = 1f;
    public float slideDeceleration = 0.5f;
}

public class CharacterRopeHandling
{
    public float climbSpeed = 1f;
    public float climbSpeedMod = 1f;
    public float staminaUsage = 1f;
    public float staminaUsageUp = 1f;
}

public class CharacterItems
{
    public int currentSelectedSlot;
    public float throwChargeTime = 1f;
    public float minThrowForce = 1f;
    public float maxThrowForce = 1f;
}

public class CharacterBalloons
{
    public float balloonFloatAmount = 1f;

    public void TieNewBalloon(int colorIndex) => GameLog.Add($"TieNewBalloon {colorIndex}");
}

public class CharacterCustomization
{
    public CustomizationRefs refs = new();
}

public class CustomizationRefs
{
    public Renderer[] playerHats;
}

public class CharacterAfflictions
{
    public enum STATUSTYPE { Injury, Hunger, Cold, Poison, Cursed, Drowsy, Weight, Hot, Heat, Spores }

    public float[] currentStatuses = new float[15];
    private readonly float[] lastAdded = new float[15];
    public List<Affliction> afflictionList = new();
    public float hungerPerSecond = 0.001f;
    public float hotReductionCooldown = 1f;
    public float hotReductionPerSecond = 1f;
    public float poisonReductionCooldown = 10f;
    public float sporesReductionCooldown = 10f;

    public void AddStatus(STATUSTYPE statusType, float amount, bool fromRPC = false, bool playEffects = true, bool notify = true, bool allowOverflow = false, bool fromPoison = false)
    {
        currentStatuses[(int)statusType] += amount;
        lastAdded[(int)statusType] = Time.time;
    }

    public void SubtractStatus(STATUSTYPE statusType, float amount, bool fromRPC = false, bool decreasedNaturally = false) =>
        currentStatuses[(int)statusType] = Math.Max(currentStatuses[(int)statusType] - amount, 0);

    public void SetStatus(STATUSTYPE statusType, float amount) => currentStatuses[(int)statusType] = amount;

    public float GetCurrentStatus(STATUSTYPE statusType) => currentStatuses[(int)statusType];

    public float LastAddedIncrementalStatus(STATUSTYPE statusType) => lastAdded[(int)statusType];

    public void ClearAllStatus(bool excludeCurse, bool fromRPC) => Array.Clear(currentStatuses);

    public void AddAffliction(Affliction affliction, bool fromRPC = false) => afflictionList.Add(affliction);

    public void ClearAllAfflictions() => afflictionList.Clear();
}

public class GUIManager : MonoBehaviour
{
    public static GUIManager instance;

    public ScreenVFX heatSVFX;
    public ScreenVFX curseSVFX;

    public void ClimbJump() => GameLog.Add("ClimbJump");

    public void AddStatusFX(CharacterAfflictions.STATUSTYPE type, float amount) => GameLog.Add($"AddStatusFX {type} {amount}");

    public void StartNumb() => GameLog.Add("StartNumb");

    public void StopNumb() => GameLog.Add("StopNumb");

    /// <summary>
    /// For the host: the GUI tree the plug-in walks. Five first children down to the icons, whose
    /// fourth, the campfire icon, is off; the HUD's second child holds two images, its fifth is
    /// the item-use bar.
    /// </summary>
    public static GUIManager Create()
    {
        GameObject root = new("GUIManager");
        instance = root.AddComponent<GUIManager>();
        Transform icons = root.transform;
        for (int i = 0; i < 5; i++) icons = Child(icons, "Group");
        for (int i = 0; i < 4; i++) Child(icons, i == 3 ? "Campfire Icon" : "Icon").gameObject.SetActive(i != 3);

        Transform hud = root.transform.GetChild(0);
        Transform vignette = Child(hud, "Vignette");
        Child(vignette, "Frame", typeof(Image));
        Child(vignette, "Image", typeof(Image));
        instance.heatSVFX = Child(hud, "Heat SVFX", typeof(ScreenVFX)).GetComponent<ScreenVFX>();
        instance.heatSVFX.enabled = false;
        instance.curseSVFX = Child(hud, "Curse SVFX", typeof(ScreenVFX)).GetComponent<ScreenVFX>();
        Transform bar = Child(hud, "Item Use Bar", typeof(RectTransform), typeof(UI_UseItemProgress));
        Child(bar, "Empty", typeof(Image));
        Child(bar, "Fill", typeof(Image));
        return instance;
    }

    private static Transform Child(Transform parent, string name, params Type[] components)
    {
        Transform child = new GameObject(name, components).transform;
        child.parent = parent;
        return child;
    }
}

public class ScreenVFX : MonoBehaviour
{
    public void Play(float amount = 1f, bool keep = false) => GameLog.Add($"{name} Play");
}

public class UI_UseItemProgress : MonoBehaviour { }

public class RunManager
{
    public static RunManager Instance { get; } = new();

    public float TimeSinceRunStarted => Time.timeSinceLevelLoad;
}

public class MainCamera : MonoBehaviour
{
    public static MainCamera instance;

    private void Awake() => instance = this;

    private void Update()
    {
        if (Character.localCharacter) transform.position = Character.localCharacter.transform.position;
    }
}

public class SFX_Instance
{
    public string name;

    public void Play(Vector3 position) => GameLog.Add($"sound {name}");
}

public static class HelperFunctions
{
    public enum LayerType { AllPhysical }

    /// <summary>Every layer: the stand-in's colliders have none.</summary>
    public static int GetMask(LayerType layerType) => ~0;
}

public interface IInteractible { }

public class CharacterInteractible : MonoBehaviour, IInteractible
{
    public Character character;
}

public class Item : MonoBehaviour
{
    public enum ItemTags { None, PocketItem }

    public ItemTags itemTags;
    public ItemCooking cooking;
    public int totalUses;

    private void Awake() => cooking = new ItemCooking();

    public void Interact(Character interactor)
    {
        interactor.player.itemSlots[interactor.refs.items.currentSelectedSlot] = this;
        interactor.data.currentItem = this;
    }
}

public class Backpack : Item { }

public class ItemCooking
{
    public bool cooked;

    public void FinishCooking() => cooked = true;
}

public class ItemUseFeedback : MonoBehaviour
{
    public SFX_Instance[] equip;
}

public class InventoryItemUI : MonoBehaviour
{
    private readonly TextMeshProUGUI nameText = new();
    private Item _itemPrefab;

    public string shownName => nameText.text;

    /// <summary>For the host: shows the item in this slot.</summary>
    public void SetItem(Item item)
    {
        _itemPrefab = item;
        UpdateNameText();
    }

    public void UpdateNameText() => nameText.text = _itemPrefab ? _itemPrefab.name : "";
}

public class Action_RandomMushroomEffect : MonoBehaviour
{
    public int mushroomTypeIndex;
}

public class MushroomManager
{
    public static MushroomManager instance = new();

    /// <summary>The effect dealt to each mushroom type this run; the host deals them.</summary>
    public int[] mushroomEffects = new int[10];
}

public class Mob : MonoBehaviour
{
    public Character target;

    private void Update() => target = Character.AllCharacters.Where(c => c && TargetValid(c)).OrderBy(c => Vector3.Distance(c.transform.position, transform.position)).FirstOrDefault();

    private bool TargetValid(Character target) => !target.data.dead;
}

public class MushroomZombie : MonoBehaviour
{
    public Character currentTarget;

    private void Update()
    {
        Character nearest = Character.AllCharacters.Where(c => c).OrderBy(c => Vector3.Distance(c.transform.position, transform.position)).FirstOrDefault();
        if (nearest) SetCurrentTarget(nearest);
    }

    private void SetCurrentTarget(Character target) => currentTarget = target;
}

namespace Peak.Afflictions
{
    public class Affliction
    {
        public Character character;
        public float totalTime;
        public float timeElapsed;

        public Affliction Copy() => (Affliction)MemberwiseClone();
    }

    public class Affliction_Invincibility : Affliction
    {
        public bool isFromMilk;
        public bool isFromAmulet;
    }

    public class Affliction_FasterBoi : Affliction
    {
        public float climbDelay;
        public float drowsyOnEnd;
        public float climbSpeedMod;
        public float moveSpeedMod;
    }

    public class Affliction_Numb : Affliction { }
}
