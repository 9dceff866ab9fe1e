/*
 * Gives hat behaviours access to the local character and a sound helper, and adds a
 * cooldown-ability layer. HatAbility keeps three parallel lists per ability slot: the remaining
 * cooldown, its HUD widget, and a flag that plays the ready sound once per expiry. Start adds the
 * first slot and calls StartUp. Each Update ticks cooldowns and runs RunAbility on the key press
 * when a slot is ready. While the player is a ghost, it hides and clears all slots.
 */
using UnityEngine;
using Math = System.Math;
using System.Collections.Generic;


namespace CosmeticBuffs;
public abstract class HatBase : MonoBehaviour
{
    protected static Character localPlayer => Character.localCharacter;

    protected static void PlaySound(SFX_Instance sfx)
    {
        Vector3 soundPos = localPlayer.refs.hip.transform.position;
        sfx.Play(soundPos);
    }
}

public abstract class HatAbility : HatBase
{
    protected List<float> cd = new List<float>();
    protected List<UI_Cooldown> uiCD = new List<UI_Cooldown>();
    protected List<bool> oneFrame = new List<bool>();
    /// <summary>
    /// Copied from the config entry when the type initializes, so PluginConfig.RegisterConfigs must
    /// have run first.
    /// </summary>
    protected static KeyCode button = PluginConfig.keycode.Value;
    private bool once = true;
    private bool didAbility = false;

    private GameObject campfireIcon = GUIManager.instance.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(3).gameObject; //very gross
    protected abstract int cdMax { get; }
    public abstract void RunAbility(int which);
    public int totalAbilities
    {
        get { return cd.Count; }
    }

    private static GameObject uiOG {
        get { return GUIManager.instance.transform.GetChild(0).GetChild(4).gameObject; }
    }

    public void Start()
    {
        AddUse();
        StartUp();
    }

    public void Update()
    {
        if (!localPlayer.IsGhost)
        {
            didAbility = false;
            for (int i = 0; i < totalAbilities; i++)
            {
                if (!didAbility)
                {
                    // once is false only after a ghost period hid the widgets, so the first living
                    // frame shows them again.
                    if (!once)
                    {
                        uiCD[i].fill.enabled = true;
                        uiCD[i].empty.enabled = true;
                    }
                    if (cd[i] > 0)
                    {
                        uiCD[i].UpdateFill(Math.Max(cd[i], 0), cdMax);
                        // While the campfireIcon object is active, cooldowns drain 30 times
                        // faster: a cooldown of 300 lasts 300 s normally and 10 s there.
                        cd[i] -= (campfireIcon.activeSelf ? Time.deltaTime * 30 : Time.deltaTime);

                        if (oneFrame[i])
                        {
                            oneFrame[i] = false;
                        }
                    }

                    else
                    {

                        // oneFrame stays true until a cooldown starts again, so ResetCD and its
                        // sound run once per expiry. They also run once at the start, since slots
                        // begin at 0.
                        if (!oneFrame[i])
                        {
                            ResetCD(i);
                            oneFrame[i] = true;
                        }
                        if (Input.GetKeyDown(button))
                        {

                            RunAbility(i);
                            // Keeps later slots from using the same key press this frame.
                            didAbility = true;

                        }
                    }
                }
            }
            once = true;
        } else {
            // Runs once per ghost period: hides every widget and zeroes every cooldown.
            if (once) {
                once = false;
                for (int i = 0; i < totalAbilities; i++)
                {
                    uiCD[i].fill.enabled = false;
                    uiCD[i].empty.enabled = false;
                    cd[i] = 0;
                }
            }
            
        }
    }

    public void ResetCD(int which)
    {
        cd[which] = 0;
        uiCD[which].UpdateFill(0, cdMax);
        PlaySound(Plugin.audClips[0]);
    }

    public virtual void StartUp(){}

    public UI_Cooldown MakeUI(int num)
    {
        GameObject itemBar = Instantiate(uiOG);
        itemBar.transform.parent = uiOG.transform.parent;
        RectTransform itemBarTransform = itemBar.GetComponent<RectTransform>();
        itemBarTransform.anchorMax = new Vector2(1f, 1f);
        itemBarTransform.anchorMin = new Vector2(1f, 1f);
        // Slot n sits 100n below the top-right anchor and is scaled by 1 - 0.1(n-1): slot 1 is at
        // -100 with scale 1.0, slot 2 at -200 with scale 0.9.
        itemBarTransform.anchoredPosition = new Vector2(-100f, (num * -100));
        float scale = (num - 1) * -.1f + 1;
        itemBarTransform.localScale = new Vector3(scale, scale, scale);
        Destroy(itemBar.GetComponent<UI_UseItemProgress>(), 0f);
        UI_Cooldown itemUI = itemBar.AddComponent<UI_Cooldown>();
        itemUI.color = new Color(.75f, .275f, 1f, 1f);
        return itemUI;
    }

    public void AddUse()
    {
        cd.Add(0);
        // cd grows first, so totalAbilities already counts the new slot and the first widget gets
        // number 1.
        uiCD.Add(MakeUI(totalAbilities));
        oneFrame.Add(false);
    }

}
