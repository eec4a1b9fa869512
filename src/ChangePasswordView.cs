/*
 * A password-change form. Start caches the three placeholder texts. FixedUpdate re-evaluates all
 * three fields every physics step: it clears a placeholder while its field has focus, restores it
 * when the field is empty, and shows errors from SignUpScreen.ValidatePassword in one shared
 * label. OnSaveAction checks for empty fields and a matching confirmation, then sends the old and
 * new passwords to the API. The view destroys itself on cancel or after a successful update.
 * Fields are checked in order, so a later field's message overwrites an earlier one in the same
 * step.
 */
using UnityEngine;
using UnityEngine.UI;
using API;

public class ChangePasswordView : MonoBehaviour
{
    #region Public Vars

    [Header("Hand Refs")]
    public InputField oldPassword;
    public InputField newPassword;
    public InputField confirmNewPassword;
    public Text oldPasswordPlaceHolderText;
    public Text newPasswordPlaceHolderText;
    public Text confirmNewPasswordPlaceHolderText;
    public GameObject go_errorMessage;

    #endregion
    #region Private Vars
    /// <summary>
    /// The initial placeholder strings, saved in Start so FixedUpdate can put them back after
    /// clearing them on focus.
    /// </summary>
    string str_oldPasswordPlaceHolderText;
    string str_newPasswordPlaceHolderText;
    string str_confirmNewPasswordPlaceHolderText;

    /// <summary>
    /// Receives the out message from ValidatePassword; all validation calls below share it.
    /// </summary>
    string errorMessage;
    #endregion

    private void Start()
    {
        str_oldPasswordPlaceHolderText = oldPasswordPlaceHolderText.text;
        str_newPasswordPlaceHolderText = newPasswordPlaceHolderText.text;
        str_confirmNewPasswordPlaceHolderText = confirmNewPasswordPlaceHolderText.text;
    }

    #region Validation
    /// <summary>
    /// This runs per physics step, not per frame. Each field gets the same three-way choice: if
    /// focused, clear the placeholder and hide the error; if empty, restore the placeholder;
    /// otherwise, show the error when the value is invalid. A valid unfocused value leaves the
    /// label as it was.
    /// </summary>
    private void FixedUpdate()
    {
        if (oldPassword.isFocused)
        {
            oldPasswordPlaceHolderText.text = string.Empty;
            go_errorMessage.gameObject.SetActive(false);
        }
        else if (oldPassword.text.Equals(string.Empty))
        {
            oldPasswordPlaceHolderText.text = str_oldPasswordPlaceHolderText;
        }
        else if (!SignUpScreen.ValidatePassword(oldPassword.text, out errorMessage))
        {
            go_errorMessage.gameObject.SetActive(true);
            go_errorMessage.GetComponent<Text>().text = errorMessage;
        }

        if (newPassword.isFocused)
        {
            newPasswordPlaceHolderText.text = string.Empty;
            go_errorMessage.gameObject.SetActive(false);

            // While this field is focused, the previous field's password is re-validated, so its
            // error stays visible after focus moves on.
            if (!SignUpScreen.ValidatePassword(oldPassword.text, out errorMessage))
            {
                go_errorMessage.gameObject.SetActive(true);
                go_errorMessage.GetComponent<Text>().text = errorMessage;
            }
        }
        else if (newPassword.text.Equals(string.Empty))
        {
            newPasswordPlaceHolderText.text = str_newPasswordPlaceHolderText;
        }
        else if (!SignUpScreen.ValidatePassword(newPassword.text, out errorMessage))
        {
            go_errorMessage.gameObject.SetActive(true);
            go_errorMessage.GetComponent<Text>().text = errorMessage;
        }

        if (confirmNewPassword.isFocused)
        {
            confirmNewPasswordPlaceHolderText.text = string.Empty;
            go_errorMessage.gameObject.SetActive(false);
            if (!SignUpScreen.ValidatePassword(newPassword.text, out errorMessage))
            {
                go_errorMessage.gameObject.SetActive(true);
                go_errorMessage.GetComponent<Text>().text = errorMessage;
            }
        }
        else if (confirmNewPassword.text.Equals(string.Empty))
        {
            confirmNewPasswordPlaceHolderText.text = str_confirmNewPasswordPlaceHolderText;
        }
        else if (!SignUpScreen.ValidatePassword(confirmNewPassword.text, out errorMessage))
        {
            go_errorMessage.gameObject.SetActive(true);
            go_errorMessage.GetComponent<Text>().text = errorMessage;
        }
    }
    #endregion
    #region SaveOrCancel
    public void OnSaveAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);

        // The checks run in order and stop at the first failure, so only one message shows. Here
        // only emptiness and the new/confirmation match are checked, not ValidatePassword's rules.
        if (oldPassword.text.Equals(string.Empty))
        {
            go_errorMessage.gameObject.SetActive(true);
            go_errorMessage.GetComponent<Text>().text = LocalizationManager.Instance.GetText("EnterTheOldPassword");
        }
        else if (newPassword.text.Equals(string.Empty))
        {
            go_errorMessage.gameObject.SetActive(true);
            go_errorMessage.GetComponent<Text>().text = LocalizationManager.Instance.GetText("EnterTheNewPassword");
        }
        else if (confirmNewPassword.text.Equals(string.Empty))
        {
            go_errorMessage.gameObject.SetActive(true);
            go_errorMessage.GetComponent<Text>().text = LocalizationManager.Instance.GetText("ConfirmPassword");
        }
        else if (newPassword.text.Equals(confirmNewPassword.text))
        {
            UpdatePasswordModel changePasswordModel = new UpdatePasswordModel();
            changePasswordModel.newPassword = newPassword.text;
            changePasswordModel.oldPassword = oldPassword.text;
            GameManager.getInstance().startLoadingSpinner(UIManager.Instance.CurrentView.SceneHandler.topCanvas.transform);
            // The returned message is not displayed. On a false status, the spinner stops and the
            // form stays open.
            GameManager.getInstance().apiHandler.UpdatePassword(changePasswordModel, (bool status, string message) =>
            {
                GameManager.getInstance().stopLoadingSpinner();
                CheckValidation(status);
            });
        }
        else
        {
            go_errorMessage.gameObject.SetActive(true);
            go_errorMessage.GetComponent<Text>().text = LocalizationManager.Instance.GetText("PasswordNotMatch");
        }
    }

    public void OnCancelAction()
    {
        GameManager.getInstance().soundManager.PlaySound(ESoundEffect.button_tap);
        Destroy(gameObject);
    }
    #endregion

    /// <summary>
    /// Closes the form only when the update succeeded.
    /// </summary>
    void CheckValidation(bool status)
    {
        if (status)
        {
            Destroy(gameObject);
        }
    }
}
