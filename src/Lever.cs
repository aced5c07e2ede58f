/*
 * A switch built on ColliderTrigger: Toggle flips IsEnabled, rotates the handle to -80 or 0
 * degrees on z, and forwards the toggle to every non-null target.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lever : ColliderTrigger
{	
	[Header("Toggle Target")]
	public List<LeverTarget> targets;
	public Transform handle;
	public bool IsReversable;
	
	private Vector3 handleRotation = Vector3.zero;
	private bool IsVisible;
	
	void OnEnable()
	{
		// Only levers with a child sprite emit the switch event.
		SpriteRenderer sr = this.GetComponentInChildren<SpriteRenderer>();
		IsVisible = sr != null && sr.sprite != null;
	}
	
	public override void Toggle()
	{
	    if (this.targets == null || this.targets.Count == 0)
	    {
	        return; 
	    }
	    
	    // Without IsReversable a lever switches only once; with no targets it never switches.
	    if(!IsReversable && IsEnabled)
	    {
	        return;
	    }

	    IsEnabled = !IsEnabled;
		
		handleRotation.z = IsEnabled ? -80f : 0f;
		handle.transform.eulerAngles = handleRotation;
		
		if(IsVisible) LevelDesignEvent.Emit("LEVER_SWITCH", this);
		
	    for(int i = 0; i < targets.Count; i++)
	    {
			if(targets[i] == null)
	        {
	            continue;
	        }
	        targets[i].Toggle();
	    }
	}
}
