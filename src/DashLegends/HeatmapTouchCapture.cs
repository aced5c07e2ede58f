/*
 * Each frame, asks Heatmap to capture a touch under id once id is set.
 */
using UnityEngine;

namespace DashLegends
{
	public class HeatmapTouchCapture : MonoBehaviour
	{
		public string id;

		void Update()
		{
			if (!string.IsNullOrEmpty(id))
			{
				Heatmap.CaptureTouch(id);
			}
		}
	}
}
