/*
 * Keeps a registry of prefab pools keyed by string id, filled at Init from the Data/AssetPoolMap
 * resource. Get hands out an object from the matching AssetPoolItem and records its instance ID
 * against that id, so Recycle can later route the bare GameObject back to the right pool. Pooled
 * objects park under one shared scene object named AssetPool. PreAllocate and ReleaseMemory act on
 * every pool of a given category.
 */
using EltaDex.Utils;
using UnityEngine.UI;
using System.Collections.Generic;

namespace EltaDex.Pool
{
	using UnityEngine;
	
	public static class AssetPoolExtensionMethods {
		public static void Recycle(this GameObject target) {
			AssetPool.Recycle(target);
		}

		public static void RecycleChildren (this GameObject item) {
            Transform target = item.transform;
			// Recycling keeps children attached when the pool container is inactive. Iterating
			// from the last child down means reparenting a child away does not shift the ones
			// still to visit.
			for (int i = target.childCount - 1; i >= 0; i--) {
				AssetPool.Recycle(target.GetChild(i).gameObject);
            }
        }

		/// <summary>
		/// Same reverse-order walk as the GameObject overload, for UI parents.
		/// </summary>
		public static void RecycleChildren (this RectTransform item) {
			for (int i = item.childCount - 1; i >= 0; i--) {
				AssetPool.Recycle(item.GetChild(i).gameObject);
            }
        }
    }

	public class AssetPool : IGameEvent
	{
		private const string ASSET_POOL_CONTAINER_ID = "AssetPool";
		private const string ASSET_POOL_RECT_CONTAINER_ID = "AssetPoolRect";

		public static bool IsInitialized = false;
		public static bool enableStats = false;
		private static AssetPool instance;

		/// <summary>
		/// Pool definitions by id; the first definition loaded for an id wins.
		/// </summary>
		public Dictionary<string, AssetPoolItem> allocationPool = new Dictionary<string, AssetPoolItem>();
		/// <summary>
		/// Instance ID of each object handed out by Get, mapped to its pool id; entries are
		/// overwritten on reuse, not removed on recycle.
		/// </summary>
		public Dictionary<int, string> poolIDMap = new Dictionary<int, string>();
		public GameObject poolContainer;
		public GameObject poolRectContainer;

		/// <summary>
		/// Runs once; Get calls it on demand, but the other static members read instance directly
		/// and need Init to have run first.
		/// </summary>
		public static void Init() {
			if (IsInitialized)
				return;

			instance = new AssetPool();
			instance.poolContainer = CreatePoolContainer();

			AssetPoolMap map = Resources.Load<AssetPoolMap>("Data/AssetPoolMap");
			
			if (map != null)
				LoadMap(map);

			IsInitialized = true;
		}

		public static Transform GetPoolContainerTransform () {
			if (instance.poolContainer == null)
				return null;

			return instance.poolContainer.transform;
        }

		/// <summary>
		/// A container already in the scene under this name is adopted rather than duplicated.
		/// </summary>
		private static GameObject CreatePoolContainer () {
			GameObject poolContainer = GameObject.Find(ASSET_POOL_CONTAINER_ID);
			
			if(poolContainer)
				return poolContainer;

			poolContainer = new GameObject();
			poolContainer.name = ASSET_POOL_CONTAINER_ID;

			return poolContainer;
		}

        public static Dictionary<string, AssetPoolItem> GetAllocationPool() {
            return (instance != null) ? instance.allocationPool : null;
        }

		/// <summary>
		/// Adds the items of the provided map resource to the asset allocation pool
		/// </summary>
		public static void LoadMap (AssetPoolMap map) {
			for (int i = 0; i < map.data.Count; i++) {
				ProcessAssetPoolItem(map.data[i]);
            }
        }

		private static void ProcessAssetPoolItem (AssetPoolItem item) {
			if (!instance.allocationPool.ContainsKey(item.id))
				instance.allocationPool.Add(item.id, item);
        }

		public static void PreAllocate (AssetPoolItemCategory category) {
			foreach (KeyValuePair<string, AssetPoolItem> itemPool in instance.allocationPool)
			{
				if (itemPool.Value.category != category)
					continue;

				itemPool.Value.PreAllocate();
            }
        }

        public static void ReleaseMemoryAsync(AssetPoolItemCategory category) {
            // Defers the release by roughly two frames' worth of time, measured from the current
            // frame's delta.
            Timer.Wait(UnityEngine.Time.deltaTime * 2, () => {
                ReleaseMemory(category);
            }).Start();
        }

		public static void ReleaseMemory (AssetPoolItemCategory category) {
            foreach (KeyValuePair<string, AssetPoolItem> itemPool in instance.allocationPool)
            {
                if (itemPool.Value.category != category)
                    continue;

				// Only objects idle in the pool are destroyed; objects currently handed out are
				// left alone.
				itemPool.Value.DestroyAll();
            }
        }

		
		public static GameObject Get (string id) {
			if (!IsInitialized)
				Init();
			
			if (!instance.allocationPool.ContainsKey(id))
			{
				// Unknown ids are logged and yield null rather than throwing.
				Debug.Log("No pool definition found for: " + id);
				return null;
			}

			GameObject item = instance.allocationPool[id].Get();
			
			if (item == null)
				return item;

			// Without this entry Recycle cannot find the pool and silently ignores the object.
			instance.poolIDMap[item.GetInstanceID()] = id;
			
			if (enableStats)
				AssetPoolStatEvent.Emit("READ", id);
			

			return item;
		}

		public static string ResolvePoolID (GameObject item) {
			if (item == null)
				return null;
			
			int node = item.GetInstanceID();

			if (!instance.poolIDMap.ContainsKey(node))
				return null;

			return instance.poolIDMap[node];
        }

		public static void Recycle(GameObject item) {
			if (item == null) 
				return;

			string poolID = ResolvePoolID(item);

			// Objects never obtained through Get are ignored.
			if (poolID == null)
				return;
			
			if (!instance.allocationPool.ContainsKey(poolID))
				Debug.Log("NO KEY FOR " + poolID);

			instance.allocationPool[poolID].Recycle(item);

			if (enableStats)
				AssetPoolStatEvent.Emit("RECYCLE",  poolID);
		}
	}
}
