using UnityEngine;

// Sits on the car with a trigger collider: sparks while it touches a wall.
public class Sparks : MonoBehaviour
{
    public bool Sparking;

    [SerializeField]
    private ParticleSystem particles;

    private bool dead;

    private void OnTriggerEnter(Collider other)
    {
        if (!dead && other.tag.Equals("Wall"))
        {
            Sparking = true;
            particles.Play();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag.Equals("Wall"))
        {
            Sparking = false;
            particles.Stop();
        }
    }

    public void Reset()
    {
        dead = false;
        Sparking = false;
        particles.Stop();
    }

    public void Die()
    {
        dead = true;
        Sparking = false;
        particles.Stop();
    }
}
