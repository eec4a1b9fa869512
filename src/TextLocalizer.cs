/*
 * Applies localized strings, and optionally a per-language font, to UI Text components. Each
 * instance subscribes in Awake and unsubscribes on destroy, so LocalizationManager calls Refresh
 * after every language load, and OnEnable refreshes too. With SelfTarget the only target is this
 * object's own Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLocalizer : MonoBehaviour, ILocalizable
{
	public bool capitalize;
	public bool isLower;
    public Text[] TargetText;
    public string[] TargetKeys = new string[1];
	/// <summary>
	/// Only works with SelfTarget. It replaces the key and target with this object's Text, then
	/// refreshes immediately.
	/// </summary>
	public string TargetID {
		set { 
			if (SelfTarget) {
				TargetKeys[0] = value;
				TargetText = new Text [1];
				TargetText [0] = GetComponent<Text> ();
				Refresh ();
			}
		}
	}

    public bool SelfTarget = true;
    public CustomFont[] Fonts = new CustomFont[0];

    void Awake()
    {
        LocalizationManager.Instance.Subscribe(this);

        if (SelfTarget)
        {
            TargetText = new Text[1];
            TargetText[0] = GetComponent<Text>();
        }
    }

    void OnEnable()
    {
        Refresh();
    }

    void OnDestroy()
    {
        LocalizationManager.Instance.UnSubscribe(this);
    }


	public void Refresh()
    {
        // Texts and keys pair by index. If the lengths differ, nothing updates, including fonts.
        if(TargetText.Length != TargetKeys.Length)
        {
            return;
        }

        // Uses the first Fonts entry whose Language matches the current code. Sizes change only
        // when both FontSizeMin and FontSizeMax are nonzero.
        if (Fonts.Length > 0)
        {
            for (int i = 0; i < Fonts.Length; ++i)
            {

                if (LocalizationManager.Instance.GetCurrentLanguage() == Fonts[i].Language)
                {
                    for (int j = 0; j < TargetText.Length; ++j)
                    {
                        TargetText[j].font = Fonts[i].TargetFont;

						if (Fonts [i].FontSizeMax != 0 && Fonts [i].FontSizeMin != 0) {
							TargetText [j].resizeTextMaxSize = Fonts [i].FontSizeMax;
							TargetText [j].resizeTextMinSize = Fonts [i].FontSizeMin;
							TargetText [j].fontSize = Fonts [i].FontSizeMax;
							TargetText[j].alignByGeometry = true;
						}

                    }
                    break;
                }
            }
        }

		// An empty first key skips all text updates. capitalize takes precedence over isLower.
		if (TargetKeys [0] != string.Empty) {
			for (int i = 0; i < TargetText.Length; ++i) {
				if (capitalize) {
					TargetText [i].text = LocalizationManager.Instance.GetText (TargetKeys [i]).ToUpper ();
				}else if (isLower) {
					TargetText [i].text = LocalizationManager.Instance.GetText (TargetKeys [i]).ToLower ();
				} else {
					TargetText[i].text = LocalizationManager.Instance.GetText(TargetKeys[i]);
				}
			}
		}
    }
}
