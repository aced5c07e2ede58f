/*
 * Developer tool that starts an offline practice race on one chosen level segment with chosen test
 * skills. On init it resets Developer's test skill list to three empty entries, loads the segment
 * and skill prefabs, wires the filter and slot buttons, and builds a grid of every skill card.
 * Clicking a slot opens the skill scroll, and picking a card stores it at that slot's index. The
 * segment grid is rebuilt whenever the theme or the name filter changes. Clicking a segment hides
 * the view, sets Developer's test fields and connects.
 */
using DashLegends;
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DevRaceView : ModalView {

	public Transform gridSegments;
	public GameObject skillScroll;
	public Transform gridSkills;

	public InputField filterName;
	LevelTheme selectedTheme;

	GameObject prefabSegment;
	GameObject prefabSkill;

	public List<GameObject> skillCardSlots;
	int currentSkillButtonID;

	#region ModalView implemented members
	public override void OnViewInit () {
		Developer.equipSkillsToBots = false;
		Developer.testSkillsList.Clear();
		// SelectSkill writes into this list by index, so indices 0 to 2 must exist first.
		for (int i=0; i<3; i++) {
			Developer.testSkillsList.Add (null);
		}

		prefabSegment = Resources.Load<GameObject> ("Prefabs/UI/DevRace/Segment");
		prefabSkill = Resources.Load<GameObject> ("Prefabs/UI/DevRace/Skill");

		filterName.onValueChanged.AddListener ((string value) => {
			UpdateSegments ();
		});

		// SKILLS
		for (int i = 0; i < skillCardSlots.Count; i++) {
			// The loop variable is copied so that each listener keeps its own slot index.
			int idx = i;
			skillCardSlots [i].GetComponent<Button> ().onClick.AddListener (() => {
				// This remembers which slot opened the selector, and the card buttons built in
				// UpdateSkills write into that slot.
				currentSkillButtonID = idx;
				ShowSkillSelector();
			});
			SelectSkill (i, null);
		}

		UpdateSkills ();
	}

	public override void OnShow (object data) {
		skillScroll.gameObject.SetActive (false);
		Developer.TestSegment = false;

		UpdateSegments ();
	}

	public void ShowSkillSelector(){
		skillScroll.SetActive (true);
	}

	public void SelectSkill(int idx, SkillCard c) {
		GameObject skillHolder = skillCardSlots [idx];

		// A null card clears the slot and hides its icon.
		Developer.testSkillsList [idx] = c;

		if (c != null) {
			skillHolder.transform.Find("Icon").gameObject.SetActive(true);
			skillHolder.transform.Find("Icon").GetComponent<Image> ().sprite = UISprites.Get ("Skills", "icon_" + c.SkillID);
		} else {
			skillHolder.transform.Find("Icon").gameObject.SetActive(false);
		}
	}

	public void UpdateSkills() {
		gridSkills.DestroyChildren ();

		for (int i = 0; i < SkillCards.Cards.Count; i++) {
			SkillCard c = SkillCards.Cards[i];
			
			GameObject obj = Instantiate (prefabSkill, Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.GetComponent<Image> ().sprite = UISprites.Get ("Skills", "icon_" + c.SkillID);
			obj.transform.SetParent (gridSkills, false);
			obj.GetComponent<Button> ().onClick.RemoveAllListeners();
			obj.GetComponent<Button> ().onClick.AddListener (() => {
				SelectSkill (currentSkillButtonID, c);
				skillScroll.SetActive (false);
			});
		}
		
	}

	// Segments
	public void UpdateSegments() {
		gridSegments.DestroyChildren ();

		List<LevelSegementsData> segments = LevelSegmentList.Segments;

		for (int i = 0; i < segments.Count; i++) {
			string name  =	Path.GetFileNameWithoutExtension(segments[i].prefabPath);

			// selectedTheme keeps the enum's default value until a theme button sets it.
			if(segments[i].theme != selectedTheme) continue;

			// Matching is a case-insensitive substring test, so "Jump" matches a prefab named
			// "segment_jump_02". An empty filter lists every segment of the theme.
			if(filterName.text.Length > 0 && !name.ToLower().Contains(filterName.text.ToLower())) continue;

			GameObject obj = Instantiate (prefabSegment, Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.Find ("Name").GetComponent<TextMeshProUGUI>().text = name;
			obj.transform.SetParent (gridSegments, false);
			
			// The index is copied so the listener looks up this segment's prefab path.
			int idx = i;

			obj.GetComponent<Button> ().onClick.RemoveAllListeners();
			obj.GetComponent<Button> ().onClick.AddListener (() => {
				
				// The view is hidden before the test fields are set and the offline practice
				// connection starts.
				ViewManager.Hide ("DevRace");
				
				Developer.TestSegment = true;
				Developer.TestTheme = selectedTheme;
				Developer.testSegmentPrefabPath = segments[idx].prefabPath;
				
				NetworkManager.SetRaceOptions (RaceType.OFFLINE_PRACTICE, string.Empty);
				NetworkManager.Get ().Connect ();
			});
		}
	}
	#endregion

	#region buttons
	public void OnButton_Jungle() {
		// Clearing the text can already rebuild the grid through the onValueChanged listener,
		// still with the old theme. The explicit call that follows rebuilds it for the new theme.
		filterName.text = string.Empty;
		selectedTheme = LevelTheme.JUNGLE;
		UpdateSegments ();
	}

	public void OnButton_Snow() {
		filterName.text = string.Empty;
		selectedTheme = LevelTheme.SNOW;
		UpdateSegments ();
	}

	public void OnButton_Egypt() {
		filterName.text = string.Empty;
		selectedTheme = LevelTheme.EGYPT;
		UpdateSegments ();
	}

	// SKILLS

	public void OnButton_SkillA_Clear() {
		SelectSkill(0, null);
	}

	public void OnButton_SkillB_Clear() {
		SelectSkill(1, null);
	}

	public void OnButton_SkillC_Clear() {
		SelectSkill(2, null);
	}


	public void OnButton_ResetCloud() {
		PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.none);
	}

	public void OnButton_SetBots() {
		Developer.equipSkillsToBots = !Developer.equipSkillsToBots;
		// The label names what the next click will switch to. While bots are equipped it offers
		// "Equip Player".
		GetButton("Button_SetBots").transform.Find ("Text").GetComponent<TextMeshProUGUI>().text = (Developer.equipSkillsToBots) ? "Equip Player" : "Equip Bots Too";
	}

	#endregion
}
