using UnityEngine;
using EltaDex.Pool;

/// <summary>
/// Collectable class.
/// </summary>
[SelectionBase]
public class Collectable : MonoBehaviour
{
	[SerializeField]
	private CollectableType m_type;
	public bool IsCustom = false;

	private bool m_isHidden = false;
	public bool IsPlayerOnly = false;
	public string RewardID;

	[HideInInspector]
	public GameObject Owner;
	[HideInInspector]
	public BoxCollider colliderAttach;
    public DashLegends.LevelTheme theme;
	private GameObject collectable;
	public float width = 2f;
	public float height = 2f;

	/// <summary>
	/// Gets or sets the collectable Type.
	/// </summary>
	/// <value>The type.</value>
	public CollectableType Type
	{
		get { return m_type; }
		set { m_type = value; }
	}

	/// <summary>
	/// Gets whether the collectable is hidden.
	/// </summary>
	public bool IsHidden
	{
		get { return m_isHidden; }
		set 
		{
		}
	}

	public void ApplyTheme(DashLegends.LevelTheme theme)
	{
		Clear();

		this.theme = theme;
		// Only STAR has its own visual; every other type shows the weapon visual.
		collectable = AssetPool.Get(m_type == CollectableType.STAR ? "StarCollectable" : "WeaponCollectable");
		collectable.transform.localScale = transform.localScale;
		collectable.transform.rotation = transform.rotation;
		collectable.transform.position = transform.position;
		collectable.SetActive(true);
		// Parenting last keeps this visual under this object until Clear returns it to the pool.
		collectable.transform.parent = transform;
	}

	public void Clear()
	{
		RecycleVisual();
		for (int i = 0; i < transform.childCount; i++)
		{
			// Destroy takes effect at frame end, so the child count is stable during the loop.
			Destroy(transform.GetChild(i).gameObject);
		}
	}

	private void OnDestroy()
	{
		RecycleVisual();
	}

	/// <summary>
	/// Detaches the child visual so it survives this object, then hands it back to the pool.
	/// </summary>
	private void RecycleVisual()
	{
		if (collectable != null)
		{
			collectable.transform.parent = null;
			AssetPool.Recycle(collectable);
			collectable = null;
		}
	}

	public void UpdateColliderSize()
	{
		if (colliderAttach == null)
			colliderAttach = GetComponent<BoxCollider>();
		colliderAttach.center = new Vector3(0, height / 2f, 0);
		colliderAttach.size = new Vector3(width, height, EditorGlobals.COLLIDER_DEPTH);
	}
}
