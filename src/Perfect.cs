/*
 * Counts ShowPerfect calls in Streak and shows a label for 0.75 seconds. A new call stops the
 * running routine first, so the label stays up until 0.75 seconds after the latest call. Reset
 * clears the count and hides the label.
 */
using System.Collections;
using UnityEngine;

public class Perfect : MonoBehaviour
{
    private const float SHOW_TIME = 0.75f;

    public int Streak;

    [SerializeField]
    private GameObject label;

    private Coroutine showRoutine;

    public void ShowPerfect(Road road)
    {
        Streak++;
        if (showRoutine != null) StopCoroutine(showRoutine);
        showRoutine = StartCoroutine(ShowRoutine());
    }

    private IEnumerator ShowRoutine()
    {
        label.SetActive(true);
        yield return new WaitForSeconds(SHOW_TIME);
        label.SetActive(false);
        showRoutine = null;
    }

    public void Reset()
    {
        StopAllCoroutines();
        showRoutine = null;
        Streak = 0;
        label.SetActive(false);
    }
}
