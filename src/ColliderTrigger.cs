/*
 * Turns a player's entry into a named command: a locally owned, unlocked player touching the
 * collider (forced to trigger mode in Awake) sends "Toggle", and GotCommand routes that name to
 * the overridable Toggle.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ColliderTrigger : RaceNetworkObject
{
	[System.NonSerialized]
	public bool IsEnabled;
	Collider c;
	
	void Awake()
	{
		c = GetComponent<Collider>();
		c.isTrigger = true;
	}
	
	public virtual void Toggle() {}
	
	public void OnTriggerEnter(Collider other)
	{
		if (!other.CompareTag(Globals.TAG_PLAYERS))
		    return;

		Character character = RaceWorld.GetCharacterByGO(other.gameObject);
		if (character == null || !character.Network.photonView.isMine || character.IsLocked)
		    return;

		SendCommand("Toggle");
	}
	
	public override void GotCommand(string cmd)
	{
		if(cmd == "Toggle") Toggle();
	}
}
