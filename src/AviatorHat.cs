/*
 * Sets the local player's drag and rocket drag once, at start.
 */
namespace CosmeticBuffs;

public class AviatorHat : HatBase
{
    public void Start()
    {
        localPlayer.refs.movement.drag = .88f;
        localPlayer.refs.movement.rocketDrag = .98f;
    }
}
