/*
 * A component whose OnDrawGizmos is empty, so it draws nothing.
 */
using UnityEngine;

public class DrawTrigger : MonoBehaviour
{
    void OnDrawGizmos()
    {
    }
}
