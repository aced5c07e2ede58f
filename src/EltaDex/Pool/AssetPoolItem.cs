/*
 * Describes one pool: a prefab loaded lazily from a resource path, a stack of idle instances, and
 * an optional count to instantiate up front. Get pops an idle instance and restores the transform
 * values captured when that object name was first seen, or else instantiates a fresh one; Recycle
 * deactivates the object and pushes it back. Captured defaults live in a static table shared by
 * every pool and keyed by object name. AssetPoolMap is the asset listing the pools AssetPool
 * loads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EltaDex.Pool
{
	/// <summary>
	/// Transform snapshot restored on reuse; for RectTransforms, position holds the anchored
	/// position.
	/// </summary>
	public class DefaultPoolItemProperties {
        public Vector3 position, anchorMin, anchorMax;
        public Quaternion rotation;
        public Vector3 scale;
        public bool IsRectTransform;
    }

	[System.Serializable]
	public class AssetPoolItem
	{
		public AssetPoolItemCategory category = AssetPoolItemCategory.GAME;
		public string id = string.Empty;

		public string resourcePath;
		public int preAllocateCount;

		/// <summary>
		/// Idle instances only; objects handed out are not tracked here.
		/// </summary>
		[System.NonSerialized]
		private Stack<GameObject> pool = new Stack<GameObject>();

		private GameObject m_prefab;
		private bool isPreAllocated = false;

		/// <summary>
		/// Shared result for an empty path, so callers get a pool with no prefab instead of null.
		/// </summary>
		private static AssetPoolItem EMPTY_ASSETPOOLITEM = new AssetPoolItem();
        /// <summary>
        /// Keyed by GameObject name, so pools whose instances share a name share one snapshot.
        /// </summary>
        private static Dictionary<string, DefaultPoolItemProperties> DefaultProperties = new Dictionary<string, DefaultPoolItemProperties>();
		
		/// <summary>
		/// Resolves the prefab from the resource path on first access.
		/// </summary>
		public GameObject prefab {
			get {
				if (m_prefab != null)
					return m_prefab;

				if (string.IsNullOrEmpty(resourcePath))
					return null;

				m_prefab = Resources.Load(resourcePath) as GameObject;
				return m_prefab;
			}
			set {
				m_prefab = value;
			}
		}

		#region Allocation Handling

		/// <summary>
		/// Instantiates the configured number of items up front.
		/// </summary>
		public void PreAllocate () {
			// A zero count or a completed pre-allocation makes this a no-op, until DestroyAll
			// resets the flag.
			if (preAllocateCount == 0 || isPreAllocated) 
				return;

			for (int i = 0; i < preAllocateCount; i++)
			{
				if (prefab == null)
					continue;

				GameObject item = GameObject.Instantiate(prefab) as GameObject;
				
				ReadDefaultProperties(item);
				
				// Parents under the shared pool container and deactivates, matching the state
				// Recycle leaves objects in.
				item.transform.SetParent(AssetPool.GetPoolContainerTransform());
				item.SetActive(false);

				pool.Push(item);
			}

			isPreAllocated = true;
		}

		/// <summary>
		/// Get an item from the pool.
		/// Reuses an existing asset or creates a new one
		/// </summary>
		public GameObject Get () {
			if (prefab == null)
				return null;

			GameObject item;

			// Drops entries for objects destroyed elsewhere; Unity compares destroyed objects
			// equal to null.
			while (pool.Count > 0 && pool.Peek() == null)
				pool.Pop();

			if (pool.Count > 0)
			{
				item = pool.Pop();

				SetDefaultProperties(ref item);
			}
			else
			{
				item = GameObject.Instantiate(prefab) as GameObject;
                // Instantiate appends a clone suffix to the name; restoring the prefab name keeps
                // the DefaultProperties key stable.
                item.name = prefab.name;
				
				ReadDefaultProperties(item);
			}

			// Every returned object is inactive; the caller must activate it.
			if (item != null)
				item.SetActive(false);

			return item;
		}

        private void ReadDefaultProperties (GameObject item) {
            // The first instance seen under a name fixes its defaults.
            if (DefaultProperties.ContainsKey(item.name))
				return;

			RectTransform rectTransform = item.GetComponent<RectTransform>();

			DefaultProperties[item.name] = new DefaultPoolItemProperties()
			{
				position = rectTransform == null ? item.transform.localPosition : (Vector3)rectTransform.anchoredPosition,
				rotation = rectTransform == null ? item.transform.localRotation : rectTransform.localRotation,
				scale = rectTransform == null ? item.transform.localScale : rectTransform.localScale,

				IsRectTransform = (rectTransform != null),
				anchorMin = rectTransform == null ? Vector2.zero : rectTransform.anchorMin,
                anchorMax = rectTransform == null ? Vector2.zero : rectTransform.anchorMax
            };
        }

        public static void SetDefaultProperties(ref GameObject item) {
            if (item == null)
                return;
			
			if (!DefaultProperties.ContainsKey(item.name))
				return;

			DefaultPoolItemProperties properties = DefaultProperties[item.name];

            if (properties.IsRectTransform)
            {
                RectTransform rectTransform = item.GetComponent<RectTransform>();

                // Restores the anchored position and anchors, so a reused UI element returns to
                // its original placement.
                rectTransform.anchoredPosition = properties.position;
                rectTransform.anchorMin = properties.anchorMin;
                rectTransform.anchorMax = properties.anchorMax;
                rectTransform.localRotation = properties.rotation;
                rectTransform.localScale = properties.scale;
            }
            else
            {
                item.transform.position = properties.position;
                item.transform.rotation = properties.rotation;
                item.transform.localScale = properties.scale;
            }
        }

        public static void ClearDefaultProperties () {
            DefaultProperties.Clear();
        }

        /// <summary>
        /// Recycle an asset pool item.
        /// Parent the asset to the pool group.
        /// </summary>
        /// <param name="item">Item.</param>
        public void Recycle (GameObject item) {
            Transform poolContainer = AssetPool.GetPoolContainerTransform();
            if (poolContainer == null)
                return;

            // Reparenting happens only while the container is active; otherwise the object keeps
            // its parent but is still deactivated and pooled.
            if (poolContainer.gameObject.activeSelf && poolContainer.gameObject.activeInHierarchy)
                item.transform.SetParent(poolContainer, false);
            
            item.SetActive(false);

            // Guards against a double recycle, which would let two Get calls return the same
            // object.
            if (pool.Contains(item))
                return;
            
            pool.Push(item);
        }

		/// <summary>
		/// Creates a new asset pool item
		/// </summary>
		/// <param name="resourcePath">The loadable resource path</param>
		/// <param name="id">The user reference ID</param>
		/// <param name="preAllocate">The number of preallocated items</param>
		public static AssetPoolItem Create (string resourcePath, string id = "", int preAllocate = 0) {
			
			if (string.IsNullOrEmpty(resourcePath))
				return EMPTY_ASSETPOOLITEM;

			AssetPoolItem poolItem = new AssetPoolItem ()
			{
				resourcePath = resourcePath,
				preAllocateCount = preAllocate,
			};

			//Use the path as default id
			if (string.IsNullOrEmpty(id)) {
				// For example, Prefabs/UI/Button gives the id Button.
				string[] path = resourcePath.Split ('/');
				poolItem.id = path[path.Length-1];
			}
			else
				poolItem.id = id;

			return poolItem;
		}

		public void DestroyAll () {
			foreach (GameObject item in pool)
			{
				if (item != null) 
					GameObject.Destroy(item);
			}

			pool.Clear();

			// Clearing the prefab makes the next access reload it from resourcePath.
			m_prefab = null;
			isPreAllocated = false;
		}

		#endregion

		#region Getters
		/// <summary>
		/// Count of available items in the pool.
		/// </summary>
		public int PoolCount {
			// Counts idle instances only.
			get { return pool.Count; }
		}
        #endregion
    }

    public class AssetPoolMap: ScriptableObject {
		public string id = "default";
		public List<AssetPoolItem> data = new List<AssetPoolItem>();

        public void Add (AssetPoolItem item) {
            data.Add(item);
        }
	}
}
