/*
 * Puts the translation for _locId into the TextMesh and into an optional shadow copy, and
 * stretches an optional background to the text's bounds.
 */
using UnityEngine;

namespace GameSettings.Localization
{
	[RequireComponent(typeof(TextMesh))]
	internal class TextMeshValue : MonoBehaviour
	{
		public SpriteRenderer background;
		public bool ShowOnAwake = true;

		[SerializeField]
		private int _locId;

		public TextMesh ShadowTextMesh = null;

		private TextMesh _text;

		private void Awake()
		{
			_text = GetComponent<TextMesh>();
		}

		private void Start()
		{
			if (ShowOnAwake)
			{
				ShowText();
			}
		}

		public void SetTextValue(int locId)
		{
			_locId = locId;
			ShowText();
		}

		public void ShowText()
		{
			// An id of 0 or below clears the text without a lookup.
			var text = _locId > 0 ? DataManager.GetTranslate(_locId) : "";
			_text.text = text;
			if (ShadowTextMesh)
			{
				ShadowTextMesh.text = text;
			}
			if(background)
			{
				var textSize = (Vector2)_text.GetComponent<Renderer>().bounds.size;
				// The background scale follows the rendered text: bounds of 10 by 0.5 give a scale
				// of 2 by 0.6.
				background.transform.localScale = new Vector3(textSize.x * 0.2f, textSize.y * 1.2f, 1);
			}
		}

		/// <summary>
		/// Only stores the id; call ShowText to refresh what is displayed.
		/// </summary>
		public void SetLocId(int id)
		{
			_locId = id;
		}
	}
}
