/*
 * Plays the button tap sound when tapped and does nothing else.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComingSoonButton : MonoBehaviour
{
	public void OnTapAction()
	{
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
    }
}
