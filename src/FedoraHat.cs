/*
 * On start, scales the local player by 1.233, lowers a child's audio pitch to 0.9, triples hunger
 * per second and multiplies movement by 0.933; each frame it zeroes status index 2.
 */
using UnityEngine;

namespace CosmeticBuffs;

public class FedoraHat : HatBase
{
    public void Start()
    {
        localPlayer.transform.localScale = new Vector3(1.233f, 1.233f, 1.233f);
        localPlayer.transform.GetChild(2).GetComponent<AudioSource>().pitch = .9f;
        localPlayer.refs.afflictions.hungerPerSecond *= 3f;
        localPlayer.refs.movement.movementModifier *= .933f;
    }

    public void Update()
    {
        if (localPlayer.refs.afflictions.currentStatuses[2] > 0) localPlayer.refs.afflictions.currentStatuses[2] = 0;
    }
}
