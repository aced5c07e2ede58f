/*
 * Sends a GET request to the REST API address every half second and ignores the response.
 */
using UnityEngine;
using EltaDex.Utils;
using EltaDex.Misc;

public class Test_NetworkRequest : MonoBehaviour
{
	void Start ()
    {
        Timer.Create(0.5f, -1).OnStep(() =>
        {
            HTTP.Get(RestAPI.URL, (string result) => { }, null);
        }).Start();

    }
}
