/*
 * Swaps a bolt for its hit effect by hiding boltObject and showing hitEffect, doing nothing unless
 * both are assigned.
 */
using UnityEngine;

public class EffectRaidBolt : MonoBehaviour
{
    public GameObject boltObject;
    public GameObject hitEffect;

    public void OnNGUIHitEffect()
    {
        if (boltObject != null && hitEffect != null)
        {
            boltObject.SetActive(false);
            hitEffect.SetActive(true);
        }
    }
}
