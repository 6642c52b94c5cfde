// Stand-in for Unity's coroutine types (Unity is not here): Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A scene load; isDone once EngineHost has run the scene's builder.</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	/// <summary>A running routine of a MonoBehaviour; it waits on what it yields last.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal bool done, endOfFrame;
		Func<bool> ready;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

		/// <summary>Resumable in the phase after Update once what it waits on is over, and not in the frame it yielded.</summary>
		internal bool Ready { get { return !done && !endOfFrame && ready(); } }

		internal void Stop() { done = true; }

		internal void Step()
		{
			if (done) return;
			try
			{
				if (!routine.MoveNext()) { done = true; return; }
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				done = true;
				return;
			}
			object y = routine.Current;
			int frame = Time.frameCount;
			endOfFrame = y is WaitForEndOfFrame;
			Func<bool> over = () => true;
			if (y is WaitForSeconds) { float until = Time.time + ((WaitForSeconds)y).seconds; over = () => Time.time >= until; }
			else if (y is IEnumerator) { var nested = owner.StartCoroutine((IEnumerator)y); over = () => nested.done; }
			else if (y is Coroutine) over = () => ((Coroutine)y).done;
			else if (y is AsyncOperation) over = () => ((AsyncOperation)y).isDone;
			else if (y is WWW) over = () => ((WWW)y).isDone;
			ready = () => Time.frameCount > frame && over();
		}
	}
}
