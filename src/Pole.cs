/*
 * Lists itself in SlingGameManager's pole list and, while latched to a rigidbody, draws a
 * two-point rope from itself to the body each LateUpdate. All poles draw into the manager's one
 * shared line renderer, so whichever latched pole updates last sets its points.
 */
using UnityEngine;

public class Pole : MonoBehaviour
{
    public Road Road;
    public Transform startDir;
    public bool Latched;

    private Rigidbody body;

    public void Set()
    {
        Latched = false;
        body = null;
        // The Contains check keeps a pole that is Set again from being listed twice.
        if (!Singleton<SlingGameManager>.Instance.Poles.Contains(this))
            Singleton<SlingGameManager>.Instance.Poles.Add(this);
    }

    public void Latch(Rigidbody rb)
    {
        Latched = true;
        body = rb;
        LineRenderer line = Singleton<SlingGameManager>.Instance.lineRenderer;
        line.positionCount = 2;
        line.enabled = true;
        // Drawing now fills the new points at once instead of waiting for the next LateUpdate.
        DrawRope();
    }

    private void LateUpdate()
    {
        if (Latched)
            DrawRope();
    }

    private void DrawRope()
    {
        LineRenderer line = Singleton<SlingGameManager>.Instance.lineRenderer;
        line.SetPosition(0, transform.position);
        line.SetPosition(1, body.position);
    }

    public void Unlatch()
    {
        Latched = false;
        body = null;
        Singleton<SlingGameManager>.Instance.lineRenderer.enabled = false;
    }

    public void SetDisable()
    {
        Singleton<SlingGameManager>.Instance.Poles.Remove(this);
    }

    public void ForceDisable()
    {
        Unlatch();
        SetDisable();
    }
}
