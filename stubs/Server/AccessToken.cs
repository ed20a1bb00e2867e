// The check that the game's requests pass first: the user they name must be in "Users" with that access token.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static class AccessToken
    {
        /// <summary>Runs the action for the user the request names, or fails where the id and token don't match.</summary>
        public static Reply Serve(JObject state, JObject request, Func<JObject, Reply> action)
        {
            var user = state["Users"].Cast<JObject>().FirstOrDefault(row =>
                (long)row["UserObjectID"] == (long)request["UserObjectID"] && (string)row["AccessToken"] == (string)request["AccessToken"]);
            return user == null ? Reply.Fail(Codes.WrongAccessToken) : action(user);
        }
    }
}
