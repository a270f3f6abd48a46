/*
 * Reports the light particle duration minus its constant start delay, for timing rebirth.
 */
using UnityEngine;

public class RebirthEffector : MonoBehaviour
{
    [SerializeField] private ParticleSystem lightParticle;

    public float GetLightDuration()
    {
        return lightParticle.main.duration - lightParticle.main.startDelay.constant;
    }
}
