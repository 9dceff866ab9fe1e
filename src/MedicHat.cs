/*
 * Ability hat: when status index 0 is above zero, the key removes 0.35 Injury, starts the 300
 * cooldown and plays sound 1.
 */
namespace CosmeticBuffs;

public class MedicHat : HatAbility
{
    protected override int cdMax { get { return 300; } }

    public override void RunAbility(int which)
    {
        if (localPlayer.refs.afflictions.currentStatuses[0] > 0)
        {
            localPlayer.refs.afflictions.SubtractStatus(CharacterAfflictions.STATUSTYPE.Injury, .35f);
            cd[0] = cdMax;
            PlaySound(Plugin.audClips[1]);
        }


    }
}
