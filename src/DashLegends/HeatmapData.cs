/*
 * Collects named lists of 2D samples and writes each as a JSON object holding its id and an array
 * of x/y objects. Instances come from either Create overload. Destroy drops the list, after which
 * Sample and Clear do nothing and SampleCount reports zero.
 */
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

namespace DashLegends
{
	public class HeatmapData
	{
		/// <summary>
		/// Shared instance with its own empty list, so samples added to it are kept.
		/// </summary>
		public static HeatmapData Empty = Create("Empty");
		public bool IsUploading;
		public string id;
		List<Vector2> data;

		public void Sample(Vector2 sample)
		{
			if (data == null) return;
			data.Add(sample);
		}

		public void Clear()
		{
			if (data == null) return;
			data.Clear();
		}

		public int SampleCount()
		{
			return data != null ? data.Count : 0;
		}

		public void Destroy()
		{
			data = null;
		}

		public string ToJSON()
		{
			StringBuilder stringBuilder = new StringBuilder();
			JsonWriter jsonWriter = new JsonWriter(stringBuilder);

			jsonWriter.WriteObjectStart();
			jsonWriter.WritePropertyName("id");
			jsonWriter.Write(id);
			jsonWriter.WritePropertyName("data");
			jsonWriter.WriteArrayStart();
			// Needs a non-null list, so call this before Destroy and not on an instance created
			// with null data.
			for (int i = 0; i < data.Count; i++)
			{
				jsonWriter.WriteObjectStart();
				jsonWriter.WritePropertyName("x");
				jsonWriter.Write(data[i].x);
				jsonWriter.WritePropertyName("y");
				jsonWriter.Write(data[i].y);
				jsonWriter.WriteObjectEnd();
			}
			jsonWriter.WriteArrayEnd();
			jsonWriter.WriteObjectEnd();

			return stringBuilder.ToString();
		}

		public static HeatmapData Create(string id, List<Vector2> data)
		{
			HeatmapData heatmapData = new HeatmapData();
			heatmapData.id = id;
			// Keeps the caller's list by reference, so later changes to it appear here.
			heatmapData.data = data;
			return heatmapData;
		}

		public static HeatmapData Create(string id)
		{
			HeatmapData heatmapData = new HeatmapData();
			heatmapData.id = id;
			heatmapData.data = new List<Vector2>();
			return heatmapData;
		}
	}
}
