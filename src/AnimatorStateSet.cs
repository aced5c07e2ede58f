/*
 * Plays a configured Animator state from its first frame at a chosen speed, either at Start or
 * after a delay run through Timer, then emits a HAND_CLOSE_BOTH event carrying the Animator. Keys
 * 1, 2 and 3 slow, restart or freeze the animation while it runs.
 */
using EltaDex.Utils;
using UnityEngine;

public class AnimatorStateSet : MonoBehaviour
{
    public string animationState = string.Empty;
    public float Speed = 1;
    public float Delay = 0;
    Animator anim;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void Start()
    {
        // An empty state name skips both playback and the event.
        if (animationState == string.Empty) return;
        if (Delay == 0)
        {
			anim.Play(animationState,0,0);
            anim.speed = Speed;            
            AnimationActionEvent.Emit("HAND_CLOSE_BOTH", anim, true);            
		} else {


            // Wait builds a one-step task that does nothing until Start is called on it; the
            // completion callback then runs the same steps as the no-delay branch.
            Timer.Wait(Delay).OnComplete(()=>{

                anim.Play(animationState, 0, 0);
                anim.speed = Speed;
                AnimationActionEvent.Emit("HAND_CLOSE_BOTH", anim, true);
                
            }).Start();

        }
    }

	public Animator GetAnimator() {
		return anim;
	}

	void Update() {

        if (Input.GetKeyDown("1"))
        {
            anim.speed = 0.1f;
        }
        if (Input.GetKeyDown("2"))
        {
            anim.Play(animationState, 0, 0);
        }
        if (Input.GetKeyDown("3"))
        {
			anim.speed = 0.0f;
        }
    }


}
