// Stand-in for UnityEngine (Unity engine core): audio sources and animators — plain state, nothing is heard or animated
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		[System.NonSerialized] bool _playing;

		public bool isPlaying => _playing;
		/// <summary>
		/// isPlaying stays true from Play until Stop; in Unity it turns false by itself when a clip
		/// that does not loop ends.
		/// </summary>
		public void Play() => _playing = true;
		public void Stop() => _playing = false;
		public void PlayOneShot(AudioClip clip)
		{
		}
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}

	public enum HumanBodyBones
	{
		Hips = 0,
		LeftFoot = 5,
		RightFoot = 6,
		Head = 10
	}

	public struct AnimatorStateInfo
	{
		internal string Name;

		public bool IsName(string name) => Name == name;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		[System.NonSerialized] string _state = "";

		public float speed = 1f;

		public void SetBool(string name, bool value) => _parameters[name] = value;
		public void SetTrigger(string name) => _parameters[name] = true;
		public void SetInteger(string name, int value) => _parameters[name] = value;

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			_state = stateName;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { Name = _state };

		// The humanoid bone is the descendant named after it
		public Transform GetBoneTransform(HumanBodyBones humanBoneId)
		{
			string bone = humanBoneId.ToString();
			return Engine.Subtree(transform).FirstOrDefault(t => t.name == bone);
		}
	}
}
