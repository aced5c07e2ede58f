/*
 * Two seconds after Start, a coroutine tweens a value from 0 to 1 over 0.7 seconds and moves the
 * object to the point Helpers.GetQBezierPoint gives for it.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Test_DoTween : MonoBehaviour
{


    private void Start()
    {
        StartCoroutine(Animate());
    }


    IEnumerator Animate()
    {


        yield return new WaitForSeconds(2f);

        var p0 = transform.position;
        var p2 = transform.position + new Vector3(10, 0, 0);
        // Midpoint of p0 and p2 raised 7 units; a start at (0,0,0) gives p1 = (5,7,0).
        var p1 = p0 + ((p2 - p0) / 2 + new Vector3(0, 7, 0));

        yield return DOTween.To(x =>
        {
            transform.position = Helpers.GetQBezierPoint(p0, p1, p2, x);
        }, 0, 1, .7f).SetEase(Ease.Linear).WaitForCompletion();


    }
    void Update()
    {
    }
}
