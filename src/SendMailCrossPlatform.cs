/*
 * Opens the platform mail client through a mailto link, with the subject and body URL-escaped; the
 * address is inserted as given.
 */
using UnityEngine;

public class SendMailCrossPlatform : MonoBehaviour {

	public static void SendEmail (string email, string subject, string body) {
		subject = MyEscapeURL (subject);
		body = MyEscapeURL (body);
		Application.OpenURL ("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}

	public static string MyEscapeURL (string url) {
		// EscapeURL turns spaces into "+", which a mailto body does not read as a space; replacing
		// it yields "%20". For example, "Hi there" becomes "Hi+there" and then "Hi%20there".
		return WWW.EscapeURL (url).Replace ("+", "%20");
	}
}
