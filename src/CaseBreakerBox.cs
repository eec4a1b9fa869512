/*
 * Sets up a case-break box with a color and three downloaded images, then starts its opening
 * animation and sound one second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class CaseBreakerBox : MonoBehaviour
{
	public Material topImageMat;
	public Material bottomImageMat;
	public Material boxMaterial;
	public Sprite topSprite;
	public Image cardImage;

	public void SetData (string _image1, string _image2, string _image3, Color _color)
	{
		// Both materials show topSprite's texture until their downloads arrive. A download
		// replaces its image only when the target and the sprite are both non-null, so a failed
		// download keeps this placeholder.
		topImageMat.mainTexture = topSprite.texture;
		bottomImageMat.mainTexture = topSprite.texture;

		GameManager.getInstance ().DownloadFile (_image1, Application.temporaryCachePath, Path.GetFileName (_image1), QueuePriority.High, null, (Sprite sprite) => {
			if (topImageMat != null && sprite != null) {
				topImageMat.mainTexture = sprite.texture;
			}
		});

		GameManager.getInstance ().DownloadFile (_image2, Application.temporaryCachePath, Path.GetFileName (_image2), QueuePriority.High, null, (Sprite sprite) => {
			if (bottomImageMat != null && sprite != null) {
				bottomImageMat.mainTexture = sprite.texture;
			}
		});

		GameManager.getInstance ().DownloadFile (_image3, Application.temporaryCachePath, Path.GetFileName (_image3), QueuePriority.High, null, (Sprite sprite) => {
			if (cardImage != null && sprite != null) {
				cardImage.sprite = sprite;
			}
		});

		boxMaterial.color = _color;

		// Invoked by name after one second, so the method must stay named EnableAnimator; the
		// Animator stays off until then.
		Invoke ("EnableAnimator", 1.0f);
	}

	private void EnableAnimator ()
	{
		GetComponent<Animator> ().enabled = true;
		GameManager.getInstance ().soundManager.PlaySound (ESoundEffect.caseBreaker_open);
	}
}
