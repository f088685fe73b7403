/*
 * Free saves the parent and local pose, unparents the wheel and launches its body upward at the
 * given speed. Reset zeroes motion, makes it kinematic and restores the pose. The IsFree checks
 * make repeat calls do nothing, so a saved pose is never overwritten.
 */
using UnityEngine;

public class Wheel : MonoBehaviour
{
    [SerializeField]
    private Rigidbody body;

    public bool IsFree;

    private Transform startParent;
    private Vector3 startLocalPosition;
    private Quaternion startLocalRotation;

    public void Free(float force)
    {
        if (IsFree)
            return;

        IsFree = true;
        startParent = transform.parent;
        startLocalPosition = transform.localPosition;
        startLocalRotation = transform.localRotation;
        transform.SetParent(null);

        Vector3 dir = Random.insideUnitSphere;
        // y becomes at least 1, so the launch points upward: (0.5, -0.3, 0.2) becomes (0.5, 1.3,
        // 0.2) before normalizing.
        dir.y = Mathf.Abs(dir.y) + 1f;
        body.isKinematic = false;
        body.velocity = dir.normalized * force;
    }

    public void Reset()
    {
        if (!IsFree)
            return;

        IsFree = false;
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
        body.isKinematic = true;
        transform.SetParent(startParent);
        transform.localPosition = startLocalPosition;
        transform.localRotation = startLocalRotation;
    }
}
