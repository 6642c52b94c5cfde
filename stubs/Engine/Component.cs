// Stand-in for Unity's Component and Behaviour (Unity is not here): the owner object, its lookups, enabled with OnEnable/OnDisable.
namespace UnityEngine
{
	/// <summary>
	/// Components forward name, tag and lookups to their GameObject; changing enabled sends
	/// OnEnable or OnDisable only to an awoken MonoBehaviour on an active object.
	/// </summary>
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				var b = this as MonoBehaviour;
				if (b != null && b.awoken && gameObject.activeInHierarchy) EngineHost.Enabled(b, value);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && gameObject && gameObject.activeInHierarchy; } }
	}
}
