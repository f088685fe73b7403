/*
 * Counts the wall colliders the car's trigger overlaps, playing the spark particles from the first
 * contact until the last one leaves. Die zeroes the count and ignores new wall contacts until
 * Reset clears the flag.
 */
using UnityEngine;

// Sits on the car with a trigger collider: sparks while it touches a wall.
public class Sparks : MonoBehaviour
{
    public bool Sparking
    {
        get { return walls > 0; }
    }

    [SerializeField]
    private ParticleSystem particles;

    private bool dead;
    private int walls;

    private void OnTriggerEnter(Collider other)
    {
        if (!dead && other.tag.Equals("Wall"))
        {
            walls++;
            particles.Play();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag.Equals("Wall") && walls > 0 && --walls == 0)
        {
            particles.Stop();
        }
    }

    public void Reset()
    {
        dead = false;
        walls = 0;
        particles.Stop();
    }

    public void Die()
    {
        dead = true;
        walls = 0;
        particles.Stop();
    }
}
