/*
 * Drives the assigned particle system: SetColors starts particles in a random mix of the current
 * character's primary and secondary colours, Die stops emission and Reset plays it again.
 */
using UnityEngine;

public class ExhaustParticles : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem particles;

    public void SetColors()
    {
        SlingGameManager sling = Singleton<SlingGameManager>.Instance;
        var main = particles.main;
        main.startColor = new ParticleSystem.MinMaxGradient(sling.primaryColors[sling.CurrentCharacterIndex], sling.secondaryColors[sling.CurrentCharacterIndex]);
    }

    public void Die()
    {
        particles.Stop();
    }

    public void Reset()
    {
        particles.Play();
    }
}
