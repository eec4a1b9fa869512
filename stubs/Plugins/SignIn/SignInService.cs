// Stand-in for the Facebook and Google sign-in services (their login dialogs and SDKs): a login gives back
// the account that the run's settings provide, and otherwise a cancelled login. The settings are
// environment variables, per network (FACEBOOK or GOOGLE):
//   GAME_<NETWORK>_USER_ID     the account id; with none set, every login is cancelled
//   GAME_<NETWORK>_USER_NAME   "First Last"
//   GAME_<NETWORK>_USER_EMAIL  optional
//   GAME_<NETWORK>_USER_TOKEN  optional, the access token handed to the game's server
using System;
using UnityEngine;

namespace SignIn
{
    /// <summary>A signed-in account, as a login dialog gives it back.</summary>
    public sealed class Account
    {
        public string Id, FirstName, LastName, Email, Token;
    }

    public static class SignInService
    {
        /// <summary>Answers at the start of the next frame, as the login dialog would: the settings'
        /// account, or null when the login is cancelled.</summary>
        public static void LogIn(string network, Action<Account> answer)
        {
            Account account = FromSettings(network);
            Action next = null;
            next = () =>
            {
                Lifecycle.BeforeFrame -= next;
                try { answer(account); }
                catch (Exception e) { Lifecycle.Report(e); }
            };
            Lifecycle.BeforeFrame += next;
        }

        static Account FromSettings(string network)
        {
            string Setting(string key) => Environment.GetEnvironmentVariable("GAME_" + network + "_USER_" + key);
            string id = Setting("ID");
            if (string.IsNullOrEmpty(id)) return null;
            string name = (Setting("NAME") ?? "").Trim();
            int space = name.IndexOf(' ');
            return new Account
            {
                Id = id,
                FirstName = space < 0 ? name : name.Substring(0, space),
                LastName = space < 0 ? "" : name.Substring(space + 1).Trim(),
                Email = Setting("EMAIL") ?? "",
                Token = Setting("TOKEN") ?? "",
            };
        }
    }
}
