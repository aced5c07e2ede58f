using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIEvents_Click : MonoBehaviour, IPointerDownHandler
{
	private Button m_button = null;

	[EventDropDown(typeof(UIEvent))]
	public string eventName = "CLICK";

	private void Awake()
    {
		m_button = GetComponent<Button>();
	}

	public void OnPointerDown(PointerEventData eventData)
    {
		// Without a Button every press emits; only a non-interactable Button blocks it.
		if(m_button != null && m_button.interactable == false)
        {
			return;
        }

		UIEvent.Emit(eventName);
	}
}
