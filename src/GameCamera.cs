/*
 * Follows a target at the offset measured in Awake, moving only while the target is active. Invert
 * and Revert both compute from the background colour saved in Awake, so repeated Invert calls do
 * not undo each other. Reset restores the Awake pose and colour.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    [SerializeField]
    private Transform target;

    public bool Inverted;

    private Camera cam;
    private Vector3 offset;
    private Vector3 startPosition;
    private Quaternion startRotation;
    private Color startBackground;

    private void Awake()
    {
        cam = GetComponent<Camera>();
        startPosition = transform.position;
        startRotation = transform.rotation;
        offset = startPosition - target.position;
        if (cam != null) startBackground = cam.backgroundColor;
    }

    private void LateUpdate()
    {
        if (target.gameObject.activeInHierarchy)
            transform.position = target.position + offset;
    }

    public void Reset()
    {
        transform.position = startPosition;
        transform.rotation = startRotation;
        Revert();
    }

    // Star power look: the background colour inverted.
    public void Invert()
    {
        Inverted = true;
        // Example: a background of (0.2, 0.4, 1.0) becomes (0.8, 0.6, 0.0), with alpha kept.
        if (cam != null) cam.backgroundColor = new Color(1f - startBackground.r, 1f - startBackground.g, 1f - startBackground.b, startBackground.a);
    }

    public void Revert()
    {
        Inverted = false;
        if (cam != null) cam.backgroundColor = startBackground;
    }
}
