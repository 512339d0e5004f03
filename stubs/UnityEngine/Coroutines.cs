// Stand-in for UnityEngine (Unity engine core): coroutines and the yield instructions
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal object Waiting;
		internal int Frame;
		internal float Until;
		internal bool Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;

		public WaitForSeconds(float seconds)
		{
			Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset()
		{
		}
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> All = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				throw new System.NullReferenceException("routine is null");
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { Owner = owner };
			c.Stack.Push(routine);
			All.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			while (!c.Done)
			{
				IEnumerator top = c.Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					c.Done = true;
					return;
				}
				if (c.Done)
				{
					return;
				}
				if (!more)
				{
					c.Stack.Pop();
					c.Done = c.Stack.Count == 0;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.Stack.Push(nested);
					continue;
				}
				c.Waiting = y;
				c.Frame = Time.frameCount;
				c.Until = y is WaitForSeconds w ? Time.time + w.Seconds : 0f;
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			switch (c.Waiting)
			{
				case WaitForEndOfFrame _:
					return endOfFrame;
				case Coroutine other when !endOfFrame:
					return other.Done;
				case AsyncOperation op when !endOfFrame:
					return op.isDone;
			}
			if (endOfFrame || Time.frameCount <= c.Frame)
			{
				return false;
			}
			return c.Waiting is WaitForSeconds ? Time.time + 1e-5f >= c.Until : true;
		}

		// After Update (endOfFrame false) and at the end of the frame (true)
		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine c in All.ToArray())
			{
				if (c.Done)
				{
					continue;
				}
				if (!Object.Alive(c.Owner) || !c.Owner.gameObject.activeInHierarchy)
				{
					c.Done = true;
				}
				else if (Ready(c, endOfFrame))
				{
					Step(c);
				}
			}
			All.RemoveAll(c => c.Done);
		}

		internal static void Stop(GameObject go)
		{
			foreach (Coroutine c in All)
			{
				if ((object)c.Owner.gameObject == go)
				{
					c.Done = true;
				}
			}
		}
	}
}
