using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows on the Image beside it the sprite of the current language and follows language changes.
/// </summary>
public class LocalizedImage : MonoBehaviour {

	// one sprite per language: 0 "ru", 1 "en"
	public Sprite[] sprites;

	static readonly string[] languages = { "ru", "en" };

	Image image;

	void Start () {
		// Fields set after the component woke (as a scene does) are shown here.
		Refresh ();
	}

	void OnEnable () {
		LocalizationManager.OnLanguageChanged += Refresh;
		Refresh ();
	}

	void OnDisable () {
		LocalizationManager.OnLanguageChanged -= Refresh;
	}

	void Refresh () {
		if (image == null) image = GetComponent<Image> ();
		if (image == null || sprites == null) return;
		// An unknown language shows the English sprite.
		int index = System.Array.IndexOf (languages, LocalizationManager.Localization);
		if (index < 0) index = 1;
		// Unloaded sprites (set to null) leave the image as it is.
		if (index < sprites.Length && sprites[index] != null) image.sprite = sprites[index];
	}
}
