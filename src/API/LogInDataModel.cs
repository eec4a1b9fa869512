/*
 * Serializable data shapes for account exchanges: request bodies for registration, email, guest
 * and social login and password change, and response envelopes pairing an int status, a message, a
 * payload and a long timestamp. Only LogInResponseModel carries a structured payload, a TokenModel
 * with the tokens, profile names and login flags. The register and forgot-password responses carry
 * their payload as a plain string. The classes hold public fields and no logic, so with a
 * serializer that maps by field name, every field name is part of the wire format.
 */
using System;


/// <summary>
/// LoginModelResponse
/// </summary>
namespace API {
    [Serializable]
    public class LogInResponseModel {
        public int status;
        public string message;
        public TokenModel data;
        public long timestamp;
    }
    [Serializable]
    public class TokenModel {
        public string token;
        public string refreshToken;
        public bool isLoggedIn;
        public string guestId;
        public string firstName;
        public string lastName;
        public bool isSignedUp;
        public bool isGuestGameSession;
        public string email;
        /// <summary>
        /// Typed as enums here, while the login request bodies below send loginType as a plain
        /// string.
        /// </summary>
        public ESocialNetworkType eSocialNetworkType;
        public ELoginType eLoginType;
    }

    /// <summary>
    /// Registered User Res
    /// </summary>
    [Serializable]
    public class RegisterResponseModel {
        public int status;
        public string message;
        public string data;
        public long timestamp;
    }

    [Serializable]
    public class ForgotPasswordResponseModel {
        public int status;
        public string message;
        public string data;
        public long timestamp;
    }

    /// <summary>
    /// Registered User Model
    /// </summary>
    [Serializable]
    public class RegisterModel {
        public string firstName;
        public string secondName;
        public string phone;
        public string email;
        public string password;
        public string address1;
        public string address2;
        public string city;
        public string state;
        public string country;
        public int zip;
        /// <summary>
        /// guestId also sits on TokenModel, GuestLoginModel and SocialLoginModel, so the same guest
        /// identifier can travel from a login response into a later register or social-login body.
        /// </summary>
        public string guestId;
    }

    /// <summary>
    /// Login Model
    /// </summary>
    [Serializable]
    public class EmailLoginModel {
        public string loginType;
        public string username;
        public string password;
    }

    /// <summary>
    /// Login Model
    /// </summary>
    [Serializable]
    public class GuestLoginModel {
        public string loginType;
        public string guestId;
    }

    /// <summary>
    /// Login Model
    /// </summary>
    [Serializable]
    public class SocialLoginModel {
        public string loginType;
        public string socialNetworkId;
        public string oAuthProvider;
        public string guestId;

        public string username;
        public string firstName;
        public string lastName;
        public string at;
    }

    /// <summary>
    /// UpdatePasswordModel
    /// </summary>
    [Serializable]
    public class UpdatePasswordModel {
        public string oldPassword;
        public string newPassword;
    }
}
