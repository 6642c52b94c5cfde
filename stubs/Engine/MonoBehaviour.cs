// Stand-in for Unity's MonoBehaviour (Unity is not here): its messages are called by name by EngineHost; coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// onEnabled: OnEnable was called last (not OnDisable), so neither is called twice in a row.
		internal bool awoken, started, onEnabled;

		/// <summary>Runs the routine up to its first yield now; EngineHost resumes it in the frames that follow.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine(this, routine);
			EngineHost.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }

		/// <summary>Calls the named method after time seconds.</summary>
		public void Invoke(string methodName, float time) { StartCoroutine(InvokeLater(methodName, time)); }

		IEnumerator InvokeLater(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			EngineHost.Call(this, methodName);
		}
	}
}
