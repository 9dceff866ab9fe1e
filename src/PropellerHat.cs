/*
 * On start, slows the gravity curve and sets maximum gravity to -300.
 */
namespace CosmeticBuffs;

public class PropellerHat : HatBase
{
    public void Start()
    {
        localPlayer.refs.movement.gravityCurveSpeed = .265f;
        localPlayer.refs.movement.maxGravity = -300f;
    }
}
