/*
 * Records where touches land on each UI view and uploads each view's samples when that view hides.
 * Init subscribes to two UI events. VIEW_SHOWING pushes the view name onto a stack and points the
 * touch-capture proxy at it. VIEW_HIDING uploads that view's map, clears it afterwards, pops the
 * stack and points the proxy at the view now on top. Samples collect in a shared dictionary keyed
 * by view name. Setting allow to false stops Init, sampling and both event handlers.
 */
using UnityEngine;
using EltaDex.Utils;
using EltaDex.Misc;
using System.Collections;
using System.Collections.Generic;

namespace DashLegends {
	public class Heatmap {
		public static bool IsInitialized = false;
		static HeatmapTouchCapture proxy;
		static List<string> viewStack = new List<string>();
		public static string EP_HEATMAP = "/admin/heatmap";
		static Dictionary<string, HeatmapData> maps = new Dictionary<string, HeatmapData>();
		public static bool allow = true;

		/// <summary>
		/// IsInitialized is set only at the end, so after a full run later calls return at once.
		/// </summary>
		public static void Init() {
			if(IsInitialized || allow == false) {
				return;
			}
			SetupTouchCapture();

			GameEvent.On<UIEvent>("Heatmap", "VIEW_SHOWING", delegate(UIEvent e) {
				if(allow == false) {
					return;
				}

				viewStack.Add(e.viewName);
				proxy.id = e.viewName;
			});
			GameEvent.On<UIEvent>("Heatmap", "VIEW_HIDING", delegate(UIEvent e) {
				if(allow == false) {
					return;
				}

				string id = e.viewName;
				// With an empty stack the hiding view is neither uploaded nor popped.
				if(viewStack.Count >= 1) {
					Upload(id, User.Current.id, 
					(success) => {
						UnityEngine.Debug.Log("Heatmap uploaded: "+id);
					},
					(error) => {
						UnityEngine.Debug.Log("Heatmap error: "+id+" "+error.Message());
					},
					() => {
						// Upload calls Finally after success, after error and also when it skips,
						// so the view's samples are cleared in every case.
						Clear(id);
					});

					viewStack.RemoveAt(viewStack.Count - 1);
					proxy.id = viewStack.Count > 0 ? viewStack[viewStack.Count - 1] : string.Empty;
				}
			});

			IsInitialized = true;
		}

		static void SetupTouchCapture() {
			if(proxy != null) {
				return;
			}
			MonoProxy.Create<HeatmapTouchCapture>(ref proxy);
		}

		public static void Sample(string id, Vector2 sample) {
			if(allow == false) {
				return;
			}

			if(!maps.ContainsKey(id)) {
				maps[id] = HeatmapData.Create(id);
			}
			maps[id].Sample(sample);
		}

		public static HeatmapData GetMap(string id) {
			if(!maps.ContainsKey(id)) {
				return HeatmapData.Empty;
			}
			return maps[id];
		}

		public static void Upload(string id, string userID, System.Action<string> OnSuccess = null, System.Action<ErrorCode> OnError = null, System.Action Finally = null) {
			HeatmapData data = GetMap(id);
			// Upload skips when no map exists, when a request for this map is still pending, or
			// when there are no samples.
			if(data == HeatmapData.Empty || data.IsUploading || data.SampleCount() == 0) {
				if(Finally != null) Finally();
				return;
			}
			// The flag stays set until the PUT answers, which blocks a second upload of the same
			// map.
			data.IsUploading = true;

			HTTP.Put(RestAPI.URL + EP_HEATMAP,
				new Hashtable {
					{"heatdata", data.ToJSON()},
					{"userid", userID}
				},
				(string success) => {
					data.IsUploading = false;
					if(OnSuccess != null) OnSuccess(success);
					if(Finally != null) Finally();
				}, (ErrorCode error) => {
					data.IsUploading = false;
					if(OnError != null) OnError(error);
					if(Finally != null) Finally();
				});
		}

		public static void Clear(string id) {
			if(!maps.ContainsKey(id)) {
				return;
			}
			maps[id].Clear();
		}

		public static void CaptureTouch(string id) {
			for (int i = 0; i < Input.touchCount; i++) {
				if (Input.GetTouch(i).phase == TouchPhase.Began) {
					// Positions become whole percentages of the screen: a touch at x=540 on a
					// 1080-wide screen gives 50.
					int xP = Mathf.RoundToInt (100 * Input.GetTouch(i).position.x / Screen.width);
					int yP = Mathf.RoundToInt (100 * Input.GetTouch (i).position.y / Screen.height);

					Sample(id, new Vector2(xP, yP));
				}
			}
		}
	}
}
