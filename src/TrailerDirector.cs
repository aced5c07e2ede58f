/*
 * Indexes its child objects by name on start and sets a 1280x720 windowed resolution. Each frame,
 * key 0 toggles cursor visibility and keys 1 to 3 show one named scene while hiding the rest.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class TrailerDirector : MonoBehaviour
{
    private Dictionary<string, GameObject> scenes = new Dictionary<string, GameObject>();
    // Use this for initialization
    void Start ()
    {
        for(int i=0; i<transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            // Dictionary.Add throws if two children share the same name.
            scenes.Add(child.name, child);
        }

        Screen.SetResolution(1280, 720, false);
    }
	
    private void EnableScene(string id)
    {
        // Every entry is visited, so all but the match deactivate; an unknown id hides every
        // scene.
        foreach(KeyValuePair<string, GameObject> kvp in scenes)
            kvp.Value.SetActive(kvp.Key == id);
    }

    // Update is called once per frame
    void Update ()
    {
        if(Input.GetKeyDown("0"))
            Cursor.visible = !Cursor.visible;

        if (Input.GetKeyDown("1"))
            EnableScene("EgyptScene");

        if (Input.GetKeyDown("2"))
            EnableScene("JungleScene");

        if (Input.GetKeyDown("3"))
            EnableScene("SnowScene");
    }
}
