/*
 * Fills a popup from an AlertModel and reports which button was pressed. SetData plays a sound,
 * chooses a plain or scrolling description by length, and sets the button labels by alert type.
 * Each button plays a tap sound, calls the model's buttonTapped with false for left or true for
 * right, tells the alert controller to remove the alert, then destroys this popup. SetData must
 * run before either button action, because both read _model.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertView : MonoBehaviour
{
    #region Public Properties

	public Text titleText;
	public Text descriptionText;
	public Text leftButtonText;
	public Text rightButtonText;
	public Text scrollDescriptionText;
	public GameObject leftButtonObject;
	public GameObject descriptionTextObject;
	public GameObject descriptionScrollView;
	public Image coinsImage;

    #endregion

    #region Private Properties

    AlertModel _model;

	#endregion

    public void SetData (AlertModel model)
	{
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.generic_popup);

        _model = model;

        if (coinsImage != null)
		{

			coinsImage.enabled = _model.isImageRequired;
					
		}

		if (_model.isImageRequired)
		{
			descriptionText.alignment = TextAnchor.UpperCenter;
		}

		titleText.text = model.title;

        // Descriptions longer than 265 characters go to the scroll view. For example, 300
        // characters shows the scroll view and hides the plain text object, while 265 or fewer
        // does the opposite.
        if (model.description.Length > 265) 
		{
            scrollDescriptionText.text = model.description;
            descriptionTextObject.SetActive(false);
            descriptionScrollView.SetActive(true);
        } 
		else 
		{
            descriptionText.text = model.description;
            descriptionTextObject.SetActive(true);
            descriptionScrollView.SetActive(false);
        }
        
		switch (model.alertType) {
            case AlertType.Information:
                // Information alerts read one title, which goes on the right button, and the left
                // button is hidden. Confirmation alerts read two titles, first for the left button
                // and second for the right.
                this.rightButtonText.text = model.buttonTitles[0];
                leftButtonObject.SetActive (false);
                
                break;
            case AlertType.Confirmation:
                this.leftButtonText.text = model.buttonTitles[0];
                this.rightButtonText.text = model.buttonTitles[1];
                break;
        }

		if (this.gameObject.GetComponent<Canvas>() != null)
		{
			this.gameObject.GetComponent<Canvas>().sortingLayerID = 5;
		}
    }

    public void LeftButtonAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

        if (_model.buttonTapped != null)
            _model.buttonTapped(false);

        UIManager.Instance.alertViewController.RemoveAlert();
        Destroy(this.gameObject);
    }

    public void RightButtonAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

        if (_model.buttonTapped != null)
            _model.buttonTapped(true);

        UIManager.Instance.alertViewController.RemoveAlert();
        Destroy(this.gameObject);
    }
}
