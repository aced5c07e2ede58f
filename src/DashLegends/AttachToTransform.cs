using UnityEngine;

namespace DashLegends {
	public class AttachToTransform : MonoBehaviour {

		Transform attachTo;
		Vector3 attachPosition;
		Vector3 localPosition;

		public AttachToTransform () {
			
		}

		public void Detach () {
			attachTo = null;
		}

		/// <summary>
		/// Stores the target's world position and this object's world position at attach time.
		/// Update then applies only the target's movement since then.
		/// </summary>
		public void AttachTo (Transform target) {

			attachTo = target;
			attachPosition = target.transform.position;
			localPosition = transform.position;
		}

		void Update () {
			if (attachTo == null) return;
			// localPosition holds the world position at attach time. With base (1,0,0), a target moving from
			// (5,0,0) to (7,0,0) places this object at (3,0,0).
			transform.position = localPosition + (attachTo.transform.position - attachPosition);
		}

	}
}
