using UnityEngine;

/// <summary>
/// Marks a string field that holds an event type; the inspector offers the event type names
/// declared on the given GameEvent class (GameEvent.GetEventTypes).
/// </summary>
public class EventDropDownAttribute : PropertyAttribute
{
	public readonly System.Type eventClass;

	public EventDropDownAttribute(System.Type eventClass)
	{
		this.eventClass = eventClass;
	}
}
