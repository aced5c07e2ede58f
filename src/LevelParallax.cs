/*
 * Builds a screen-aspect-scaled parallax background from tagged children and moves each layer
 * relative to the camera. Init loads objects from a background, scales this root, and sets up each
 * ParallaxObject. That setup wraps the original in a container, works out a depth factor from z,
 * and for wrapping layers adds enough copies to cover the view. LateUpdate then moves, scales and
 * re-lays each layer every frame after other updates.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelParallax : MonoBehaviour
{
	public Camera cam;

	public static string tagWrap = "ParallaxWrap";
	public static string tagParallax = "Parallax";

	private float m_maxDist;
	public List<ParallaxObject> parallaxTargets = new List<ParallaxObject>();

	public float minXUnits = 40;
	public float minYUnits = 40;

	public void Init(GameObject background)
	{
		LoadPrallaxObjects(background);
		this.enabled = true;
		// Layers at z up to about 300 get factors from 1 down to 0; deeper ones are clamped to 0.
		m_maxDist = 300 + 0.001f;

		float scaleMultiplier = GetScaleMultiplier();
		foreach (ParallaxObject eachTarget in parallaxTargets)
		{
			eachTarget.Init(transform, cam, scaleMultiplier);
			eachTarget.CalculateParallaxFactor(m_maxDist);
		}

		transform.localScale = new Vector3(scaleMultiplier, scaleMultiplier, 1);
	}

	public void Destroy()
	{
		this.enabled = false;
		// Unity destroys these objects at the end of the frame, so each target can still restore
		// its original below.
		foreach(Transform eachRoot in transform)
		{
	        Object.Destroy(eachRoot.gameObject);
		}

	    foreach (ParallaxObject eachTarget in parallaxTargets)
	    {
	        eachTarget.Destroy();
	    }
	}

	public void LoadPrallaxObjects(GameObject fromObject)
	{
		if(fromObject == null) return;

		fromObject.transform.parent = transform;
		parallaxTargets.Clear();

		foreach(Transform eachR in fromObject.transform)
		{
			// Only direct children are scanned; a child counts for each of the two tags it
			// matches.
			if (eachR.CompareTag(tagParallax))
				AddNewParallaxObject(eachR.gameObject, false);
			if (eachR.CompareTag(tagWrap))
				AddNewParallaxObject(eachR.gameObject, true);
		}
	}

	public float GetScaleMultiplier()
	{
		float windowAspect = (float)Screen.width / (float)Screen.height;
		float aspect = windowAspect / Globals.CAMERA_ASPECT;
		// Rounded to two decimals, so a ratio of 1.234 becomes 1.23.
		aspect = Mathf.Round(aspect * 100) / 100;

		return aspect;
	}

	private void AddNewParallaxObject(GameObject o, bool isWrapping)
	{
		ParallaxObject pObject = new ParallaxObject();
		pObject.original = o;
		pObject.isWrapping = isWrapping;

		// Names containing "_NoY" keep the layer at the camera's height instead of lerping.
		if(o.name.Contains("_NoY"))
			pObject.enableVerticalParallax = false;
		
		parallaxTargets.Add(pObject);
	}

	private void LateUpdate()
	{
        for (int i = 0; i < parallaxTargets.Count; i++)
        {
            parallaxTargets[i].Update();
        }
	}

	private void OnDestroy()
	{
	}

#region STATIC METHODS
	/// <summary>
	/// Each direct child is expected to carry a Renderer; the result is (minX, minY, maxX, maxY) in
	/// target local space.
	/// </summary>
	public static Vector4 CalcBounds2D(Transform target)
	{
		float minX = float.MaxValue, maxX = float.MinValue;
		float minY = float.MaxValue, maxY = float.MinValue;

		foreach(Transform eachRoot in target)
		{
			Bounds b = eachRoot.GetComponent<Renderer>().bounds;

			if(minX > b.min.x) minX = b.min.x;
			if(maxX < b.max.x) maxX = b.max.x;
			if(minY > b.min.y) minY = b.min.y;
			if(maxY < b.max.y) maxY = b.max.y;
		}
		
		Vector3 mi = target.InverseTransformPoint(new Vector3(minX, minY, 0));
		Vector3 ma = target.InverseTransformPoint(new Vector3(maxX, maxY, 0));

		return new Vector4(mi.x, mi.y, ma.x, ma.y);
	}
	
	public static void GizmosDrawBounds(Vector4 bounds)
	{
		float minX = bounds.x;
		float minY = bounds.y;
		float maxX = bounds.z;
		float maxY = bounds.w;
		
		Vector3 size = new Vector3(Mathf.Abs(maxX - minX), Mathf.Abs(maxY - minY), 0);
		Vector3 center = new Vector3(minX + (size.x / 2), minY + (size.y / 2), 0);
		
		Gizmos.DrawWireCube(center, size);
	}
#endregion
}

[System.Serializable]
public class ParallaxObject
{
	public GameObject original;
	public GameObject container;
	public Vector4 bounds = Vector4.zero;
	public float boundsWidth, boundsHeight;
	public Transform startParent;
	public Vector3 startPosition, startScale;
	private List<Transform> wrapParts;
	private int numWrapParts;
	public float parallaxFactor = 0;
	public bool isWrapping;
	public float scaleMultiplier = 1;
	private bool isInit;
	private int lastWrapIdx = -1;
	public bool enableVerticalParallax = true;
	private Camera cam;

	public void Init(Transform parent, Camera cam, float scaleM)
	{
		bounds = LevelParallax.CalcBounds2D(original.transform);
		boundsWidth = Mathf.Abs(bounds.z - bounds.x);
		boundsHeight = Mathf.Abs(bounds.w - bounds.y);
		startPosition = original.transform.position;
		startScale = original.transform.localScale;
		startParent = original.transform.parent;
		this.cam = cam;
		scaleMultiplier = scaleM;

		BuildContainer(parent);
		isInit = true;
	}

	public void CalculateParallaxFactor(float maxDistance)
	{
		float position = original.transform.position.z;
		// z 0 gives a factor of about 1, z 150 about 0.5.
		parallaxFactor = Mathf.Abs((maxDistance - position) / maxDistance);
		parallaxFactor = Mathf.Clamp01(parallaxFactor);
	}

	private void BuildContainer(Transform parent)
	{
		container = new GameObject();
		container.transform.parent = parent;
		container.transform.position = original.transform.position;
		container.transform.rotation = original.transform.rotation;
		container.name = original.name;

		original.transform.parent = container.transform;

		if (!isWrapping) return;

		float cameraWidth = cam.orthographicSize * 2 * ((float)Screen.width / Screen.height);
		// With camera width 27.3 and bounds width 10 this gives ceil(2.73)+1, so 4 parts; there
		// are never fewer than 3.
		numWrapParts = Mathf.Max(Mathf.CeilToInt(cameraWidth / boundsWidth) + 1, 3);
		wrapParts = new List<Transform>();

		// The original is added at index 1, so Wrap places one copy to its left and the rest to
		// its right.
		for (int i = -1; i < numWrapParts - 1; i++)
		{
			if(i == 0)
				wrapParts.Add(original.transform);
			else
				InstantiatePart(container.transform, original);
		}

		Wrap(0);
	}

	private GameObject InstantiatePart(Transform root, GameObject go)
	{
		GameObject newPart = Object.Instantiate(go, Vector3.zero, go.transform.rotation) as GameObject;
		newPart.transform.parent = root;
		newPart.name = go.name;

		wrapParts.Add(newPart.transform);
		return newPart;
	}

	public float GetCamSizeScalar(float size)
	{
		float maxCamSize = 7.68f;
		// Size 7.68 gives 0.01 and 15.36 or more gives 1; smaller sizes give 0, so layers only
		// grow when the camera zooms out.
		return Mathf.Clamp01((size - maxCamSize) / maxCamSize + 0.01f);
	}

	public void Update()
	{
		if(!isInit) return;

		float modifier = GetCamSizeScalar(cam.orthographicSize);
		Vector3 scale = startScale * (1 + modifier * (1 - parallaxFactor));
		container.transform.localScale = scale;

		Vector3 position;
		position = new Vector3();
		// Factor 1 with scale 1 keeps the layer at its start x, while factor 0 moves it fully with
		// the camera.
		position.x = startPosition.x + (1 - parallaxFactor * scale.x) * cam.transform.position.x;
		
		if(enableVerticalParallax)
			position.y = Mathf.Lerp(startPosition.y, cam.transform.position.y, (1 - parallaxFactor));
		else
			position.y = cam.transform.position.y;

		position.z = container.transform.position.z;
		container.transform.position = position;

		if (!isWrapping) return;
		// The index counts how many scaled widths the container lies from the camera, and parts
		// are only re-laid when it changes.
		int wrapIdx = Mathf.FloorToInt(Mathf.Abs(cam.transform.InverseTransformPoint(container.transform.position).x / (boundsWidth * scaleMultiplier * scale.x)));
		if (wrapIdx == lastWrapIdx) return;

		Wrap(wrapIdx);
	}

	private void Wrap(int wrapIdx)
	{
		for (int i = 0; i < wrapParts.Count; i++)
		{
			// Part i sits at boundsWidth times (i + wrapIdx − 1), so parts shift one width for
			// each index step.
			wrapParts[i].localPosition = new Vector3(boundsWidth * (i + wrapIdx - 1), 0, 0);
		}

		lastWrapIdx = wrapIdx;
	}

	public void ResetTransform()
	{
		if(isWrapping)
			Wrap(0);

		container.transform.position = startPosition;
		container.transform.localScale = startScale;
	}

	public void Destroy()
	{
		if(original != null)
		{
			// The original goes back to its first parent and pose before its container is
			// destroyed.
			original.transform.parent = startParent;
			original.transform.localScale = startScale;
			original.transform.position = startPosition;
		}

		Object.Destroy(container);
	    wrapParts = null;
	}
}
