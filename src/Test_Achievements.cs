/*
 * Test scene setup: it disables any existing Achievements object, creates a fresh User,
 * initializes achievements with the assigned data, shows the view, and then fires a first-place
 * event.
 */
using UnityEngine;
using DashLegends;
using EltaDex;

public class Test_Achievements : MonoBehaviour {

    public Achievements data;

    void Start () {

        // disable existing Achievements object
        GameObject core = GameObject.Find("Achievements");
        if (core != null) core.SetActive(false);

        User.Current = new User();
        Achievements.Init(data);

        // show achievements view
        ViewManager.Show("Achievements", null, null, false);

        Achievements.Emit(AchievementEvent.GET_FIRST_PLACE, null);
    }
}
