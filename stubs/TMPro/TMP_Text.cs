// Stand-in for TextMeshPro: TMP_Text keeps its text; TextMeshPro is the component
// a scene holds.
using UnityEngine;

namespace TMPro
{
	public abstract class TMP_Text : MonoBehaviour
	{
		string _text = string.Empty;

		public string text
		{
			get => _text;
			set => _text = value ?? string.Empty;
		}
	}

	public class TextMeshPro : TMP_Text
	{
	}
}
