/*
 * Plays a translucent pulse: the mesh appears at unit scale, eases out to a requested size, then
 * hides again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommandFollowNodeEffect : MonoBehaviour
{
    MeshRenderer meshRenderer;
    public float speed = 10f;
    private Vector3 targetScale;

    private void Awake()
    {
        meshRenderer = GetComponentInChildren<MeshRenderer>();
        meshRenderer.enabled = false;
    }

    public void SetColor(Color color)
    {
        meshRenderer.material.color = new Color(color.r, color.g, color.b, 0.2f);
    }
    public void StartSizeGrowCoroutine(Color color, float scaleFactor)
    {
        // For scaleFactor 3 the target is (6, 1, 6), and the height stays at 1.
        targetScale = new Vector3(scaleFactor * 2, 1f, scaleFactor * 2);
        SetColor(color);
        StopAllCoroutines();
        StartCoroutine(GrowToSize());
        

    }
    IEnumerator GrowToSize()
    {
        meshRenderer.enabled = true;
        transform.localScale = Vector3.one;
        // Each Lerp step shrinks as the gap closes and never lands exactly, so growth ends once
        // the squared gap is 0.1 or less.
        while (Vector3.SqrMagnitude(targetScale - transform.localScale) > 0.1f)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, targetScale, Time.deltaTime * speed);
            yield return null;
        }
        meshRenderer.enabled = false;
    }
}
