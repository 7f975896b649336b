/*
 * Holds this marker a set height above a followed object after each frame's movement, and
 * deactivates it once that character dies.
 */
using Invector.CharacterController;
using UnityEngine;

public class CommandedSoliderNodeController : MonoBehaviour
{
    public GameObject objectToFollow;
    public float heightOffset;
    vThirdPersonController cc;

    private void LateUpdate()
    {
        if (objectToFollow != null)
        {
            transform.position = objectToFollow.transform.position + Vector3.up * heightOffset;
        }
        if (cc != null && cc.isDead)
        {
            SetUpdateLoop(false);
        }
    }
    public void SetUpdateLoop(bool value)
    {
        gameObject.SetActive(value);
    }

    public void SetProperties(GameObject followedObject, float height)
    {
        objectToFollow = followedObject;
        heightOffset = height;
        // cc stays null when the followed object has no character controller, and then the death
        // check never hides the marker.
        cc = objectToFollow.GetComponent<vThirdPersonController>();
    }
}
