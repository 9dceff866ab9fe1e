/*
 * Each frame clamps the Hot status to cap, which is 0.4 unless set right after the component is
 * added.
 */
namespace CosmeticBuffs;

public class SunHat : HatBase
{
    public float cap = .4f;

    public void Update()
    {
        if (localPlayer.refs.afflictions.GetCurrentStatus(CharacterAfflictions.STATUSTYPE.Hot) > cap) localPlayer.refs.afflictions.SetStatus(CharacterAfflictions.STATUSTYPE.Hot, cap);
    }
}
