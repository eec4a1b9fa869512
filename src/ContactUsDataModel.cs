using System;

 /// <summary>
 /// Field-name constants for a contact-us request, and the response type that carries them.
 /// </summary>
 [Serializable]
public class ContactUsBody {
    /// <summary>
    /// Each value equals its own name, so the strings act as fixed key names; being static, they
    /// belong to the type, not to the attributes instance.
    /// </summary>
    public static string email = "email";
    public static string issue_type = "issue_type";
    public static string number = "number";
    public static string description = "description";
    public static string topicId = "topicId";
    public static string userid = "userid";
    public static string nickname = "nickname";
    public static string name = "name";
    public static string phone = "phone";
    public static string message = "message";
}
[Serializable]
public class ContactUsResponseModel : BaseResponse {
    public ContactUsBody attributes;
}
