using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{

    public float m_time = 2;

    // Use this for initialization
    void Start()
    {
        // Removes the whole GameObject m_time seconds after Start.
        GameObject.Destroy(gameObject, m_time);
    }
}
