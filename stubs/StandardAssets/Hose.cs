// Stand-in for UnityStandardAssets.Effects.Hose (Unity Standard Assets, particle systems): the game only looks the
// component up (IWFire) and sets nothing on it, so it is an empty component here.
using UnityEngine;

namespace UnityStandardAssets.Effects
{
	public class Hose : MonoBehaviour
	{
	}
}
