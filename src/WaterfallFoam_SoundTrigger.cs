using UnityEngine;

public class WaterfallFoam_SoundTrigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		// Announces this foam once at start, with itself as sender.
		LevelDesignEvent.Emit ("WATERFALL_FOAM_CREATED", this);	
	}
}
