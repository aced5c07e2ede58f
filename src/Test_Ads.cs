/*
 * Initializes the ads system once the test scene starts.
 */
using UnityEngine;

public class Test_Ads : MonoBehaviour {

	void Start () {
        Ads.Init();
    }
}
