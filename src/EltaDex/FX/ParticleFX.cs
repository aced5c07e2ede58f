/*
 * Wraps pooled particle effects in a chainable builder. Create takes a ParticleFX wrapper from
 * TypePool and a prefab instance from AssetPool; chained calls then place, parent and label it,
 * and Play activates it. Setting an instance ID, tag or owner registers the effect in a static
 * list, which Find filters and CompleteAll walks. Recycle returns both objects to their pools and
 * unregisters the effect. Timers owned by an effect drive delayed recycling, and Recycle stops
 * them first. A per-wrapper use counter lets actions applied to a Find result skip wrappers that
 * were recycled and handed out again since.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EltaDex.Pool;
using EltaDex.Utils;

namespace EltaDex.FX
{
    /// <summary>
    /// No-op implementation returned by Find when nothing matches, so a chain on it does nothing.
    /// Every method returns itself, and Play returns -1, the same value as an unassigned
    /// instanceID.
    /// </summary>
    public class EMPTY_PARTICLE_FX : IParticleFX
    {
        public IParticleFX Position(Vector3 position)
        {
            return this;
        }

        public IParticleFX Position(Transform transform)
        {
            return this;
        }

        public IParticleFX Rotation(Transform target)
        {
            return this;
        }

        public IParticleFX CameraCulling()
        {
            return this;
        }

        public IParticleFX AttachTo(Transform target)
        {
            return this;
        }

        public IParticleFX InstanceID(int instanceID)
        {
            return this;
        }

        public IParticleFX Tag(string tag)
        {
            return this;
        }

        public IParticleFX Owner(GameObject owner)
        {
            return this;
        }

        public IParticleFX VirtualLayerDepth(int virtualLayerDepth)
        {
            return this;
        }

        public int Play()
        {
            return -1;
        }

        public IParticleFX RecycleSmooth()
        {
            return this;
        }

        public IParticleFX Recycle()
        {
            return this;
        }

        public IParticleFX AutoRecycle()
        {
            return this;
        }

        public IParticleFX RecycleAfter(float timeInSec)
        {
            return this;
        }
    }

    public class ParticleFX : IParticleFX, ITypePool
    {

        public static EMPTY_PARTICLE_FX               EMPTY               = new EMPTY_PARTICLE_FX();

        /// <summary>
        /// Lifetime per effect id, computed once by CalculateMaxLifetime from the first prefab seen
        /// for that id and reused after that.
        /// </summary>
        static Dictionary<string, float>             timeCache            = new Dictionary<string, float>();
        /// <summary>
        /// Incremented on every Create, so each handed-out effect gets a new ID even when the
        /// wrapper object is reused.
        /// </summary>
        static int                                   instanceCounter      = 0;
        /// <summary>
        /// Holds only effects given an instance ID, tag or owner. Create alone does not register an
        /// effect, so Find cannot see it.
        /// </summary>
        static List<ParticleFX>                      particleDB            = new List<ParticleFX>();
        /// <summary>
        /// The Contains check keeps at most one entry per object, since several chained setters
        /// each call Register.
        /// </summary>
        public static void Register(ParticleFX item)
        {
            if (particleDB.Contains(item))
                return;

            particleDB.Add(item);
        }

        public static void Unregister(ParticleFX item)
        {
            if (!particleDB.Contains(item))
                return;

            particleDB.Remove(item);
        }

        public int        instanceID      = -1;
        public GameObject prefab;
        public string     tag;
        public GameObject owner;
        public string     id;
        public float      maxLifetime;
        public bool       IsRecycled;

        /// <summary>
        /// Set only on the first match that Find returns, so an action on that match fans out to
        /// the other matches.
        /// </summary>
        public List<ParticleFX> findQueryResult;
        /// <summary>
        /// Snapshot of each match's useCount taken by Find, stored in the same index order as
        /// findQueryResult.
        /// </summary>
        List<int>               findQueryUses;
        /// <summary>
        /// Incremented each time Create hands this wrapper out, and Reset leaves it alone. A count
        /// that differs from a Find snapshot therefore means the wrapper now serves a different
        /// effect.
        /// </summary>
        int                     useCount;

        /// <summary>
        /// The prefab instance is fetched from AssetPool by id. Most chained methods return early
        /// when prefab is null.
        /// </summary>
        public static IParticleFX Create(string id)
        {
            var particleFX = TypePool.Get<ParticleFX>();
            particleFX.useCount++;
            particleFX.prefab        = AssetPool.Get(id);
            particleFX.id            = id;
            particleFX.instanceID    = instanceCounter++;
            particleFX.IsRecycled    = false;
            return particleFX;
        }

        /// <summary>
        /// Clears per-use state before the wrapper goes back to the pool. useCount is kept so that
        /// older Find snapshots still reveal reuse.
        /// </summary>
        public void Reset()
        {
            prefab         = null;
            instanceID     = -1;
            tag            = null;
            owner          = null;
            id             = null;
            maxLifetime    = 0;
            findQueryResult= null;
            findQueryUses  = null;
            IsRecycled     = false;
        }

        #region IParticleFX implementation

        public IParticleFX Position(Vector3 position)
        {
            if (prefab == null)
                return this;

            prefab.transform.position = position;
            return this;
        }

        public IParticleFX Position(Transform transform)
        {
            if (transform == null || prefab == null)
                return this;

            prefab.transform.position = transform.position;
            return this;
        }

        public IParticleFX Rotation(Transform target)
        {
            if (target == null || prefab == null)
                return this;

            prefab.transform.rotation = target.rotation;
            return this;
        }

        /// <summary>
        /// When a LevelCamera exists and the effect's position lies outside its bounds, the effect
        /// is recycled at once. A later Play then does nothing because IsRecycled is set. With no
        /// camera the effect is kept.
        /// </summary>
        public IParticleFX CameraCulling()
        {
            if (prefab == null)
                return this;

			if (LevelCamera.Get() != null && !LevelCamera.Get().InCameraBounds(prefab.transform.position))
                return Recycle();

            return this;
        }

        public IParticleFX AttachTo(Transform target)
        {
            if (target == null || prefab == null)
                return this;
            
            prefab.transform.parent = target;
            
            return this;
        }

        /// <summary>
        /// Replaces the counter-assigned ID, so several effects can share one ID and Find will
        /// return all of them.
        /// </summary>
        public IParticleFX InstanceID(int instanceID)
        {
            this.instanceID = instanceID;
            Register(this);;
            return this;
        }

        public IParticleFX Tag(string tag)
        {
            this.tag = tag;
            Register(this);
            return this;
        }

        /// <summary>
        /// A null owner is ignored and does not register the effect.
        /// </summary>
        public IParticleFX Owner(GameObject owner)
        {
            if (owner == null)
                return this;

            this.owner = owner;
            Register(this);
            return this;
        }

        /// <summary>
        /// Sort order is applied through UpdateSpriteSortOrder on the prefab GameObject.
        /// </summary>
        public IParticleFX VirtualLayerDepth(int virtualLayerDepth)
        {
            prefab.UpdateSpriteSortOrder(virtualLayerDepth);
            
            return this;
        }

        /// <summary>
        /// Loops over a copy because the completed timers' callbacks, such as Recycle, can
        /// unregister entries from particleDB while the loop runs.
        /// </summary>
        public static void CompleteAll()
        {
            var items = particleDB.ToArray();
            for (int i = 0; i < items.Length; i++)
            {
                Timer.CompleteByOwner(items[i]);
            }
        }

        /// <summary>
        /// Calling Find with no filters returns EMPTY rather than every effect. Given filters must
        /// all match, so Find(tag: "hit", owner: o) returns only effects with both that tag and
        /// that owner. Because &amp;&amp; binds tighter than ||, an empty particleDB also returns
        /// EMPTY.
        /// </summary>
        public static IParticleFX Find(string id = null, string tag = null, int instanceID = -1, GameObject owner = null)
        {
            if (id == null && tag == null && instanceID == -1 && owner == null || particleDB.Count == 0)
                return EMPTY;

            List<ParticleFX> result = null;
            
            for (int i = 0; i < particleDB.Count; i++)
            {
                var p = particleDB[i];

                if ((id != null && p.id != id) ||
                    (tag != null && p.tag != tag) ||
                    (instanceID != -1 && instanceID != p.instanceID) ||
                    (owner != null && owner != p.owner))
                    continue;
                
                if (result == null)
                    result = new List<ParticleFX>();
                
                result.Add(p);
            }

            if (result == null)
                return EMPTY;

            if (result.Count > 0)
            {
                // The first match carries the full result list, so Recycle or RecycleSmooth on it
                // also applies to every other match that has not been reused since.
                result[0].findQueryResult = result;
                // ProcessQueryResult later compares against these counts to skip any match that
                // was recycled and handed out again by Create.
                result[0].findQueryUses   = result.ConvertAll(r => r.useCount);
                return result[0];
            }

            return EMPTY;
        }

        /// <summary>
        /// Returns instanceID even when nothing is activated, as happens after recycling or with no
        /// prefab.
        /// </summary>
        public int Play()
        {
            if (IsRecycled || prefab == null)
                return instanceID;
            
            
            prefab.SetActive(true);
            
            return instanceID;
        }

        /// <summary>
        /// First applies the same action to the other Find matches. It then stops every particle
        /// system, both on the root and in children including inactive ones, and waits for the
        /// longest startLifetime so live particles can fade out before Recycle runs. For example, a
        /// root system at 1.5s with a child at 3s waits 3s. With no root system the wait starts
        /// from 2s, so children at 1s still wait 2s.
        /// </summary>
        public IParticleFX RecycleSmooth()
        {
            if (IsRecycled)
                return this;

            ProcessQueryResult("RecycleSmooth");

            if(prefab == null)
                return this;

            ParticleSystem ps = prefab.GetComponent<ParticleSystem>();
            ParticleSystem [] psArray = prefab.GetComponentsInChildren<ParticleSystem>(true);

            // With no particle systems at all, the method returns without scheduling any recycle.
            if (ps == null)
            {
                if (psArray == null || psArray.Length == 0)
                    return this;
            }
                


            float maxLifetime= (ps != null) ? ps.startLifetime : 2.0f;

            for (int i = 0; i < psArray.Length; i++)
            {
                ParticleSystem p = psArray[i];
                p.Stop();
                if(p.startLifetime > maxLifetime)
                   maxLifetime = p.startLifetime;
            }

            
            if (ps != null)
            {
                ps.Stop();
            }

            
            // The timer is owned by this effect, so Recycle's StopOwnedBy cancels it if the effect
            // is recycled earlier.
            Timer.Wait(maxLifetime, ()=> { Recycle(); }).Owner(this).Start();

            return this;
        }

        /// <summary>
        /// The IsRecycled guard prevents a second return to the pools. Order matters: the action
        /// spreads to the Find matches, then owned timers are stopped so pending callbacks cannot
        /// fire on a reused wrapper, then the prefab and wrapper go back to their pools, and
        /// finally the effect is unregistered and marked.
        /// </summary>
        public IParticleFX Recycle()
        {
            if (IsRecycled)
                return this;
            
            ProcessQueryResult("Recycle");

            Timer.StopOwnedBy(this);
            
            AssetPool.Recycle(prefab);

            TypePool.Recycle<ParticleFX>(this);

            Unregister(this);

            IsRecycled = true;
            
            return this;
        }

        /// <summary>
        /// Calls the named public method by reflection on every other match whose useCount still
        /// equals the snapshot. Skipping this instance avoids calling back into itself, and the
        /// called methods' own IsRecycled checks stop repeats.
        /// </summary>
        void ProcessQueryResult(string action)
        {
            if (findQueryResult == null)
                return;
            for (int i = 0; i < findQueryResult.Count; i++)
            {
                if(findQueryResult[i] == this || findQueryResult[i].useCount != findQueryUses[i])
                    continue;
                findQueryResult[i].GetType().GetMethod(action).Invoke(findQueryResult[i], null);
            }
        }

        /// <summary>
        /// Waits for the cached total lifetime (duration plus startLifetime) and then recycles. For
        /// a prefab without particle systems the cached value is 0, so the timer waits 0 seconds.
        /// </summary>
        public IParticleFX AutoRecycle()
        {
            if (prefab == null)
                return this;

            CalculateMaxLifetime();
            
            Timer.Wait(maxLifetime, ()=> { Recycle(); }).Owner(this).Start();
            
            return this;
        }
        
        /// <summary>
        /// The delay is caller-chosen and ignores particle settings. The timer is owned by this
        /// effect so Recycle cancels it.
        /// </summary>
        public IParticleFX RecycleAfter(float timeInSec)
        {
            if (IsRecycled)
                return this;

            Timer.Wait(timeInSec, ()=> { Recycle(); }).Owner(this).Start();
            
            return this;
        }
        
        #endregion

        /// <summary>
        /// A cache hit writes straight into the maxLifetime field through out. On a miss, the root
        /// starts the maximum at its duration plus startLifetime, or at 2s with no root system, and
        /// children raise it. For example, a root at 2+1=3 and a child at 4+0.5=4.5 caches 4.5
        /// under id.
        /// </summary>
        private void CalculateMaxLifetime()
        {
            if (timeCache.TryGetValue(id, out maxLifetime))
                return;

            ParticleSystem ps     = prefab.GetComponent<ParticleSystem>();
            ParticleSystem [] psa = prefab.GetComponentsInChildren<ParticleSystem>(true);

            if(ps == null)
            {
                if(psa == null || psa.Length == 0)
                {
                    timeCache[id] = 0.0f;
                    return;
                }
            }

            maxLifetime = (ps != null) ? ps.duration + ps.startLifetime : 2.0f;

            if(psa == null)
                return;

            for (int i = 0; i < psa.Length; i++)
            {
                ParticleSystem p = psa[i];

                float lifeTime = p.duration + p.startLifetime;

                if (lifeTime > maxLifetime)
                    maxLifetime = lifeTime;
            }

            timeCache[id] = maxLifetime;

        }
    }


}
