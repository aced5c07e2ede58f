/*
 * Swaps the sibling Text's color between NormalColor and HoverColor as the pointer enters and
 * leaves the element.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ExitGames.UtilityScripts
{
	/// <summary>
	/// RequireComponent ensures a Text exists, so the cast in Awake has a target.
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class TextButtonTransition : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		Text _text;
		public Color NormalColor = Color.white;
		public Color HoverColor = Color.black;

		public void Awake()
		{
			_text = (Text) GetComponent(typeof (Text));
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			_text.color = HoverColor;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			_text.color = NormalColor;
		}
	}
}
