// Stand-in for NativeShare: there is no share sheet on this machine; Share only logs what would be shared.
using UnityEngine;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject)
    {
        Debug.Log("NativeShare: " + body + " [" + filePath + "]");
    }
}
