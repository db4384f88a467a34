/*
 * At Start, swaps the sibling Image's sprite for the one assigned to the current language and
 * resizes the Image to fit it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameSettings.Localization
{
	public class SetImage : MonoBehaviour
	{
		[SerializeField]
		private Sprite englishSprite;
		[SerializeField]
		private Sprite russianSprite;

		[SerializeField]
		private Sprite germanSprite;

		[SerializeField]
		private Sprite chineseSprite;

		private Image image;

		private void Awake()
		{
			image = GetComponent<Image>();
		}

		private void Start()
		{
			ShowImage();
		}

		private void ShowImage()
		{
			switch (DataManager.GetLanguage)
			{
				case Languages.English:
					image.sprite = englishSprite;
					break;
				case Languages.Russian:
					image.sprite = russianSprite;
					break;
				case Languages.German:
					image.sprite = germanSprite;
					break;
				case Languages.Chinese:
					// Only Chinese falls back to the English sprite when none is assigned; the
					// other languages take whatever is set.
					image.sprite = chineseSprite != null ? chineseSprite : englishSprite;
					break;
			}
			// Runs for every language, including one outside the cases, which keeps its current
			// sprite.
			image.SetNativeSize();
		}
	}
}
