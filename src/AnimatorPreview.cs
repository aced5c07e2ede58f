/*
 * Finds the first Animator among its children, inactive ones included, and freezes it at zero
 * speed on enable and again at Start. It also stores an animation name that SetAnimation can
 * change.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimatorPreview : MonoBehaviour
{

    public string animationName;
    [Range(0, 1)]
    public float position = 0f;
    public Animator anim;

    void OnEnable()
    {
        anim = GetComponentInChildren<Animator>(true);
        anim.speed = 0;
    }


    void Start()
    {
        anim.speed = 0;
    }

    public void SetAnimation(string a)
    {
        animationName = a;
    }

}
