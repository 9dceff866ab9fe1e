/*
 * Pushes last frogged time far ahead, then each frame sets movement to 1.65 in water and 1
 * elsewhere.
 */
namespace CosmeticBuffs;

public class SailorHat : HatBase
{
    public void Start()
    {
        localPlayer.data.lastFroggedTime = 2000000000f;
    }

    public void Update()
    {
        if (localPlayer.data.isInWater)
        {
            localPlayer.refs.movement.movementModifier = 1.65f;
        } 
        else
        {
            localPlayer.refs.movement.movementModifier = 1f;
        }
    }
}
