/*
 * Number keys 1 to 5 switch the Animator immediately to the idle, run, die, jump and fall states.
 * A transition duration of zero makes each CrossFade a hard cut, and the Animator is looked up
 * again on each key press.
 */
using UnityEngine;

public class Test_CharacterAnimationStates : MonoBehaviour {

    // Use this for initialization
    void Start () {
        
    }

    // Update is called once per frame
    void Update () {
        if (Input.GetKeyDown("1")) this.GetComponent<Animator>().CrossFade("character_idle", 0);
        if (Input.GetKeyDown("2")) this.GetComponent<Animator>().CrossFade("character_run", 0);
        if (Input.GetKeyDown("3")) this.GetComponent<Animator>().CrossFade("character_die", 0);
        if (Input.GetKeyDown("4")) this.GetComponent<Animator>().CrossFade("character_jump", 0);
        if (Input.GetKeyDown("5")) this.GetComponent<Animator>().CrossFade("character_fall", 0);
    }
}
