using UnityEngine;

// Defines the level that are shown in progress info
public enum ProgressCheckpoint
{
	/// <summary>
	/// There are ten checkpoints, numbered 0 to 9, and PROGRESS_START takes the place of
	/// PROGRESS_01.
	/// </summary>
	PROGRESS_START,
	PROGRESS_02,
	PROGRESS_03,
	PROGRESS_04,
	PROGRESS_05,
	PROGRESS_06,
	PROGRESS_07,
	PROGRESS_08,
	PROGRESS_09,
	PROGRESS_10
}
