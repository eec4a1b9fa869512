/*
 * A table cell that shows one brand's name and downloaded image. A tap opens the active sub screen
 * and passes the brand name to its CaseBreakerView as brandState.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class CaseBreakerBrandItem : TableViewCell
{
	private Brand brand;
	public Text brandName;
	public Image itemImage;

	public Sprite defaultSprite;
	/// <summary>
	/// Resets the default sprite and an empty name when disabled, so a reused cell starts blank
	/// until SetData fills it.
	/// </summary>
	void OnDisable ()
	{
		itemImage.sprite = defaultSprite;
		brandName.text = string.Empty;
	}

	public void SetData (Brand _brand)
	{
		brand = _brand;
		brandName.text = brand.name;
		GameManager.getInstance ().DownloadFile (brand.image, Application.temporaryCachePath, Path.GetFileName (brand.image), QueuePriority.High, null, (Sprite sprite) => {
			if (itemImage != null) {
				itemImage.sprite = sprite;
			}
		});
	}

	public void TapAction ()
	{
		GameManager.getInstance ().soundManager.PlaySound (ESoundEffect.button_tap);
		UnityMainThreadDispatcher.Instance ().Enqueue (() => {
			GameObject go = UIManager.Instance.CreateSubScreen ("Prefabs/CaseBreaker/ActiveSubPanel", 2, null, true);
			go.GetComponentInChildren<CaseBreakerView>().brandState = brand.name;
		});
	}
}
