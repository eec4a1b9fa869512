// Stand-in for the game's sign-in managers FBManager (Facebook login), GooglePlusManager (Google sign-in) and
// TwitterManager (Twitter), which wrap those services' SDKs: a login gives back the identity that the run's
// settings provide, and otherwise a cancelled login. The settings are environment variables, per network
// (FACEBOOK or GOOGLE):
//   GAME_<NETWORK>_USER_ID     the account id; with none set, every login is cancelled
//   GAME_<NETWORK>_USER_NAME   "First Last" (the first word is the first name, the rest the last name)
//   GAME_<NETWORK>_USER_EMAIL  optional
//   GAME_<NETWORK>_USER_TOKEN  optional, the access token handed to the game's server
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>
/// Facebook login. SetScreen starts the login for the screen that asked; the answer reaches the screen's
/// signUp callback at the start of the next frame, as the login dialog's would: a FacebookUserInfo, or null
/// when the login is cancelled.
/// </summary>
public class FBManager
{
    /// <summary>The signed-in user (a FacebookUserInfo), or null.</summary>
    public object userInfo;
    /// <summary>The user's friends who play: none come from the stand-in.</summary>
    public List<object> FriendUserFacebookInfos = new List<object>();
    /// <summary>What Share was asked, one entry a call: "link|title|description|sharelink".</summary>
    public readonly List<string> Shares = new List<string>();

    /// <summary>The SDK is ready at once.</summary>
    public void Init()
    {
    }

    public void SetScreen(object screen, bool isLoginScreen)
    {
        SignIn.Login(screen, "FACEBOOK", "Facebook", "FacebookUserInfo", info => userInfo = info);
    }

    public void Logout()
    {
        userInfo = null;
    }

    public void Share(string link, string title, string description, string sharelink)
    {
        Shares.Add(link + "|" + title + "|" + description + "|" + sharelink);
    }

    /// <summary>The profile picture: the stand-in has none.</summary>
    public Texture getProfilePic()
    {
        return null;
    }
}

/// <summary>
/// Google sign-in. Login answers the screen's signUp callback at the start of the next frame with an
/// SNUserInfo, or null when the sign-in is cancelled.
/// </summary>
public class GooglePlusManager
{
    /// <summary>The signed-in user (an SNUserInfo), or null.</summary>
    public object sninfo;

    public void Init()
    {
    }

    public void Login(object screen, bool isLoginScreen)
    {
        SignIn.Login(screen, "GOOGLE", "GPlus", "SNUserInfo", info => sninfo = info);
    }

    public void Logout()
    {
        sninfo = null;
    }

    /// <summary>The Google profile is not kept by the stand-in.</summary>
    public void SetProfile(string str)
    {
    }
}

/// <summary>Twitter: the game offers no Twitter login, so nothing is asked of it.</summary>
public class TwitterManager
{
}

/// <summary>The settings' identity, and its delivery to the screen that asked for the login.</summary>
internal static class SignIn
{
    /// <summary>
    /// Makes the identity of the settings as the game's class infoType (null when none is set), keeps it,
    /// and on the next frame calls the screen's signUp(ESocialNetworkType.network, info).
    /// </summary>
    internal static void Login(object screen, string settings, string network, string infoType, Action<object> keep)
    {
        object info = Identity(settings, infoType);
        keep(info);
        Action answer = null;
        answer = () =>
        {
            Lifecycle.BeforeFrame -= answer;
            try { Answer(screen, network, info); }
            catch (Exception e) { Lifecycle.Report(e); }
        };
        Lifecycle.BeforeFrame += answer;
    }

    static object Identity(string settings, string infoType)
    {
        string id = Setting(settings, "ID");
        if (string.IsNullOrEmpty(id)) return null;
        Type type = GameType(infoType);
        if (type == null) return null;

        string name = (Setting(settings, "NAME") ?? string.Empty).Trim();
        int space = name.IndexOf(' ');
        string token = Setting(settings, "TOKEN") ?? string.Empty;
        object info = Activator.CreateInstance(type);
        Set(info, "id", id);
        Set(info, "firstName", space < 0 ? name : name.Substring(0, space));
        Set(info, "lastName", space < 0 ? string.Empty : name.Substring(space + 1).Trim());
        Set(info, "email", Setting(settings, "EMAIL"));
        Set(info, "authToken", token);
        Set(info, "fbAT", token);
        return info;
    }

    static string Setting(string settings, string key) => Environment.GetEnvironmentVariable("GAME_" + settings + "_USER_" + key);

    static Type GameType(string name) =>
        AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);

    static void Set(object target, string field, string value)
    {
        FieldInfo f = target.GetType().GetField(field, BindingFlags.Public | BindingFlags.Instance);
        if (f != null && f.FieldType == typeof(string)) f.SetValue(target, value);
    }

    /// <summary>A screen that is gone, or that has no signUp callback yet, gets no answer.</summary>
    static void Answer(object screen, string network, object info)
    {
        if (screen == null || (screen is UnityEngine.Object o && o == null)) return;
        FieldInfo field = screen.GetType().GetField("signUp", BindingFlags.Public | BindingFlags.Instance);
        if (!(field?.GetValue(screen) is Delegate callback)) return;
        Type kind = callback.GetType().GetMethod("Invoke").GetParameters()[0].ParameterType;
        try
        {
            callback.DynamicInvoke(Enum.Parse(kind, network), info);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }
}
