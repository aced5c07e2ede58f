using UnityEngine;

public class JungleTorch_SoundTrigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		// Announces this torch once at start, with itself as sender.
		LevelDesignEvent.Emit ("TORCH_CREATED", this);	
	
	}
	

}
