/*
 * Records touches for the "home_view" heatmap each frame. On a right mouse click it uploads them
 * for a test user and then clears them.
 */
using DashLegends;
using UnityEngine;

public class Test_Heatmap : MonoBehaviour
{
    
    public static string TEST_VIEW_HM = "home_view";

    void Start()
    {
        
    }

	void Update () {
        Heatmap.CaptureTouch(TEST_VIEW_HM);

        if (Input.GetMouseButtonDown(1))
        {
            Heatmap.Upload(TEST_VIEW_HM, "test_user", null, null, null);
            Heatmap.Clear(TEST_VIEW_HM);

            Debug.Log("Data uploaded");
        }
	}
}
