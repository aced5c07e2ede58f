/*
 * Spins the object's RectTransform by a fixed Euler step on each physics update.
 */
using UnityEngine;

public class ZRotate : MonoBehaviour
{
    RectTransform m_rectTransform;

    public Vector3 rotation;

	void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// The step is per fixed update, so speed follows the fixed timestep, for example 0.02 seconds
    /// with z = 1 gives 50 degrees per second.
    /// </summary>
    void FixedUpdate()
    {
        m_rectTransform.Rotate(rotation);
    }
}
