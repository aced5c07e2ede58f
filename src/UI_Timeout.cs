/*
 * Runs the after-finish race timeout. TIMEOUT_STARTED records the first network start time, and
 * Update compares PhotonNetwork.time with it each frame. It shows a countdown in the last four
 * seconds unless the local player has finished, and emits TIMEOUT_EXPIRED once when the limit
 * passes.
 */
using EltaDex.Utils;
using UnityEngine;
using TMPro;

public class UI_Timeout : View {

	public TextMeshProUGUI timeoutText;

	private bool m_timeoutStarted = false;
	private double m_startTime = -1;
	private int lastTimeLeft = -1;

	private bool m_localPlayerFinished = false;

	public override void OnViewShow() {
		timeoutText.enabled = false;
		m_timeoutStarted = false;
		m_startTime = -1;
		lastTimeLeft = -1;
		m_localPlayerFinished = false;

		this.On<RaceEvent>("TIMEOUT_STARTED", e => {
			double time = e.networkTime;
			// Only the first TIMEOUT_STARTED sets the start time; later ones are ignored while the
			// timeout runs.
			if(!m_timeoutStarted) {
				m_timeoutStarted = true;
				m_startTime = time;
			}
		});


		// Shut off the timer
		this.On<RaceEvent>("LOCAL_PLAYER_FINISHED", e => {
			if(m_timeoutStarted) {
				// Timeout is already running on the client
				timeoutText.enabled = false;
			}

			m_localPlayerFinished = true;
		});

		isVisible = true;
	}

	/// <summary>
	/// Gates Update; it is set at the end of OnViewShow, after the state reset.
	/// </summary>
	bool isVisible = false;
	void Update()
	{
		if(!isVisible) { return; }

		if(m_timeoutStarted) {
			double timeElapsed = (PhotonNetwork.time - m_startTime);

			if(timeElapsed > Globals.RACE_TIMEOUT_AFTER_FINISH) {
				// Stop the countdown
				timeoutText.enabled = false;
				// Clearing the flag emits expiry once; a later TIMEOUT_STARTED would start a new
				// countdown.
				m_timeoutStarted = false; // Only run once

				RaceEvent.Emit("TIMEOUT_EXPIRED", null);
			} else if(timeElapsed > Globals.RACE_TIMEOUT_AFTER_FINISH - 4f && !m_localPlayerFinished) {
				// Show the timer for the last 4 seconds
				timeoutText.enabled = true;
			}

			if(timeoutText.enabled) {
				// Only update on integer second change
				int timeLeft = (int)(Globals.RACE_TIMEOUT_AFTER_FINISH - timeElapsed);
				if(lastTimeLeft != timeLeft) {
					timeoutText.text = timeLeft.ToString();
					RaceEvent.Emit("TIMEOUT_COUNTDOWN_STEP", null);
					lastTimeLeft = timeLeft;
				}
			}
		}
	}

	public override void OnViewHide() {
		isVisible = false;
	}
}
