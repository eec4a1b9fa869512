/*
 * Shows the terms text for the current language and hides the rest. All entries of tosText are
 * deactivated first, then one is activated. The index order is en, de, it, fr, ru, es, zh, pt, the
 * same as the language selection buttons. Any other language code falls back to the English entry
 * at index 0. The array must hold eight entries in that order, or a matched code will index past
 * its end.
 */
using UnityEngine;

public class TOSView : MonoBehaviour {

    public GameObject[] tosText;

	void Start () {

        for (int i = 0; i < tosText.Length; i++)
        {
            tosText[i].SetActive(false);
        }

        string currentLanguage = LocalizationManager.Instance.GetCurrentLanguage();

        switch (currentLanguage)
        {
            case "en":
                {
                    tosText[0].SetActive(true);
                    break;
                }

            case "de":
                {
                    tosText[1].SetActive(true);
                    break;
                }

            case "it":
                {
                    tosText[2].SetActive(true);
                    break;
                }

            case "fr":
                {
                    tosText[3].SetActive(true);
                    break;
                }

            case "ru":
                {
                    tosText[4].SetActive(true);
                    break;
                }

            case "es":
                {
                    tosText[5].SetActive(true);
                    break;
                }

            case "zh":
                {
                    tosText[6].SetActive(true);
                    break;
                }

            case "pt":
                {
                    tosText[7].SetActive(true);
                    break;
                }

            default:
                {
                    tosText[0].SetActive(true);
                    break;
                }
        }
	}
}
