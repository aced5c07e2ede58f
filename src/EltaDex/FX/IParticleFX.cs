using UnityEngine;

namespace EltaDex.FX
{
    /// <summary>
    /// A particle effect set up by chained calls and started with Play, which returns its
    /// instance id.
    /// </summary>
    public interface IParticleFX
    {
        IParticleFX Position(Vector3 position);
        IParticleFX Position(Transform transform);
        IParticleFX Rotation(Transform target);
        IParticleFX CameraCulling();
        IParticleFX AttachTo(Transform target);
        IParticleFX Tag(string tag);
        IParticleFX Owner(GameObject owner);
        IParticleFX VirtualLayerDepth(int virtualLayerDepth);
        int Play();
        IParticleFX RecycleSmooth();
        IParticleFX Recycle();
        IParticleFX AutoRecycle();
        IParticleFX RecycleAfter(float timeInSec);
    }
}
