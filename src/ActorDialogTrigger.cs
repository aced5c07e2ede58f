/*
 * Box trigger with public dialog settings: IDs, actor icon, continue text and a close-on-tap flag.
 * It draws a scene icon and calls UnsubscribeAll when destroyed.
 */
using UnityEngine;
using DashLegends;
using EltaDex.Utils;
using EltaDex.Pool;

[RequireComponent(typeof(BoxCollider))]
public class ActorDialogTrigger : BaseTrigger, IGameEvent
{
	public string DialogID;
	public Sprite ActorIcon;
	public string EventID;
	public string EventIDOnClose;
	public string ContinueMessage;

	public bool CloseOnTap = true;

	void Start()
	{
	}

    void OnDestroy()
    {
        this.UnsubscribeAll();
    }

	private void OnDrawGizmos()
	{
		Vector3 position = transform.TransformPoint(new Vector3(0, this.height/2, 0));
		Gizmos.DrawIcon(position, "jump_trigger.png", true);
	}
}
