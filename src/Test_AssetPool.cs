using UnityEngine;
using EltaDex;
using EltaDex.Pool;
using EltaDex.Misc;
using EltaDex.Utils;

public class Test_AssetPool : MonoBehaviour {

    private GameObject container;

    /// <summary>
    /// ParticlesMap must be initialized after AssetPool.
    /// </summary>
    void Start()
    {
        // Asset Pool
        AssetPool.Init();

        // Particles Map (needs to be init after assets are initialized)
        ParticlesMap.Init();

        container = new GameObject();
        container.transform.position = new Vector2(0f,0f);

        // IMPORTANT: this is continuously spawning and killing star pickups to stress test the system with pools and inactive objects
        // Note that most of this is done for every pickup when it is spawned, hence why we check for Unique()
        Timer.Create(1.0f, -1)
            .Tag("spawn")
            .Unique()
            .RandomizeTime(0.05f, 0.19f)
            .OnStep(CreateTestObject)
            .Start();
        
        // Pause and unpause
        int counter = 0;
        // Every 5 s, on even steps only, spawning pauses for 3 s, so the pool is also tested
        // across pause and resume.
        Timer.Create(5f, -1).OnStep(()=> {
           if (counter % 2 == 0)
            {
                Timer.FindByTag("spawn").Pause();
                Timer.Wait(3).OnComplete(() => {
                    Timer.FindByTag("spawn").Unpause();
                    Debug.Log("start");
                }).Start();
            }
            counter++;
        }).Start();
    }

    void CreateTestObject()
    {
        GameObject target = container;
        // Uses the same event a real pickup spawn emits, so pooling runs through its normal path.
        PlayerEvent.Emit("TARGET_COLLECTABLE_STAR", null, target);
    }
}
