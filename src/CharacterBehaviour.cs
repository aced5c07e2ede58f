/*
 * Base class for character components, where Awake caches the sibling Character and Transform for
 * subclasses.
 */
using UnityEngine;
using UnityEngine.Analytics;
using DashLegends;

public class CharacterBehaviour : Photon.MonoBehaviour
{
    protected Character m_character;
    protected Transform m_transform;

    void Awake()
    {
        m_character = GetComponent<Character>();
        m_transform = GetComponent<Transform>();
    }

    public virtual void OnAwake()
    {}
}
