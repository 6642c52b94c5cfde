// Stand-in for Unity's Transform (Unity is not here): parent and children, Find, local and world position and rotation (scale kept, not applied).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public Transform root { get { return parentTransform ? parentTransform.root : this; } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 position
		{
			get { return parentTransform ? parentTransform.position + parentTransform.rotation * localPosition : localPosition; }
			set { localPosition = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position) : value; }
		}

		public Quaternion rotation
		{
			get { return parentTransform ? parentTransform.rotation * localRotation : localRotation; }
			set { localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

		/// <summary>Moves under the new parent (null: a scene root); activation messages follow the change.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			var go = gameObject;
			bool was = go.activeInHierarchy;
			Vector3 p = position;
			Quaternion r = rotation;
			if (parentTransform) parentTransform.children.Remove(this); else EngineHost.roots.Remove(go);
			parentTransform = newParent;
			if (newParent) newParent.children.Add(this); else if (!go.isPrefab) EngineHost.roots.Add(go);
			if (worldPositionStays) { position = p; rotation = r; }
			if (was != go.activeInHierarchy) EngineHost.ActivationChanged(go, !was);
		}

		/// <summary>A child by name, or by a path of names joined by '/'.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (var part in name.Split('/'))
				if (t) t = t.children.FirstOrDefault(c => c.name == part);
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		/// <summary>This transform and all below it, depth first.</summary>
		internal IEnumerable<Transform> Tree()
		{
			yield return this;
			foreach (var c in children.ToList())
				foreach (var t in c.Tree()) yield return t;
		}
	}
}
