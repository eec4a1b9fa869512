/*
 * Highlights the button for the current language and lets the player switch language. ChangeUI
 * first paints every button in normalColor, then colors the one whose index matches the language
 * code. The fixed order is en, de, it, fr, ru, es, zh, pt, and any other code highlights English.
 * A selection updates the highlight before loading the language, and OK destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelection : MonoBehaviour {

	/// <summary>
	/// Needs at least eight entries in that language order; a matched code indexes up to 7.
	/// </summary>
	public Text[] buttons;

	Color selectionColor = Color.green;
	Color normalColor = new Color(0.968627450980392f, 0.909803921568627f, 0.588235294117647f);

	void Start () {
		string language = LocalizationManager.Instance.GetCurrentLanguage();
		ChangeUI(language);
	}

	public void LanguageSelectionButtonAction (string language) {
		ChangeUI(language);
		LocalizationManager.Instance.LoadLanguage(language);
	}

	public void OkButtonAction() {
		Destroy(this.gameObject);
	}

	void ChangeUI(string language) {

		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].color = normalColor;
		}

		switch (language) {
			case "en": {
					buttons[0].color = selectionColor;
					break;
				}

			case "de": {
					buttons[1].color = selectionColor;
					break;
				}

			case "it":
				{
					buttons[2].color = selectionColor;
					break;
				}

			case "fr":
				{
					buttons[3].color = selectionColor;
					break;
				}
				
			case "ru":
				{
					buttons[4].color = selectionColor;
					break;
				}
				
			case "es":
				{
					buttons[5].color = selectionColor;
					break;
				}
			
			case "zh":
				{
					buttons[6].color = selectionColor;
					break;
				}
				
			case "pt":
				{
					buttons[7].color = selectionColor;
					break;
				}

			// Unknown or empty codes fall back to highlighting the English button.
			default: {
					buttons[0].color = selectionColor;
					break;
				}
		}
	}
}
