/*
 * Each LateUpdate copies the target's position onto this object, once other code sets
 * isFollowStart to true; Start clears it.
 */
using Fusion;
using UnityEngine;

public class Follow_Camera : NetworkBehaviour
{
    public bool isFollowStart;
    public Transform Target_Transform;
    private void Start()
    {
        isFollowStart = false;
    }

    public void LateUpdate()
    {
        if (isFollowStart)
        {
            transform.position = Target_Transform.position;
        }
    }
}
