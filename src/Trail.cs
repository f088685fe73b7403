/*
 * Draws a line behind a wheel while the car drifts, using a pool in SlingGameManager. Set takes
 * the trail from the pool and clears its line. Each LateUpdate then adds the wheel position while
 * drifting, and the first frame without drifting stops growth for good, leaving the line drawn.
 * Its alpha follows the road's TrailAlpha. Once the road is moved under RootFreeRoads, the trail
 * frees itself back into the pool.
 */
using UnityEngine;

public class Trail : MonoBehaviour
{
    [SerializeField]
    private LineRenderer line;

    private Transform wheel;
    private Road road;
    private bool following;

    public void Free()
    {
        wheel = null;
        road = null;
        following = false;
        line.positionCount = 0;
        gameObject.SetActive(false);
        if (!Singleton<SlingGameManager>.Instance.freeTrails.Contains(this))
            Singleton<SlingGameManager>.Instance.freeTrails.Add(this);
    }

    public void Set(Transform wheel, Road road)
    {
        Singleton<SlingGameManager>.Instance.freeTrails.Remove(this);
        this.wheel = wheel;
        this.road = road;
        following = true;
        line.positionCount = 0;
        gameObject.SetActive(true);
    }

    private void LateUpdate()
    {
        if (road == null)
            return;

        if (road.transform.parent == Singleton<SlingGameManager>.Instance.RootFreeRoads)
        {
            Free();
            return;
        }

        if (following)
        {
            if (Singleton<SlingGameManager>.Instance.Car.Drifting)
            {
                line.positionCount += 1;
                line.SetPosition(line.positionCount - 1, wheel.position);
            }
            else
                following = false;
        }

        Color color = line.material.color;
        color.a = road.TrailAlpha;
        line.material.color = color;
    }
}
