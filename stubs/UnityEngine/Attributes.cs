// Stand-in for UnityEngine (Unity engine core): the inspector and asset attributes (no effect here besides SerializeField for Instantiate)
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
	}
}

// The game names this namespace in a using line and uses none of its types
namespace UnityEngine.EventSystems
{
	public class EventSystem : UnityEngine.MonoBehaviour
	{
	}
}
