// The check that the game's requests pass first: the user they name must be in "Users" with that access token.
// Their replies say whether the user has messages that arrived since the last Account.getMessageList.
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
            if (user == null)
            {
                return Reply.Fail(Codes.WrongAccessToken);
            }
            var reply = action(user);
            reply.isNewMessage = (bool?)user["NewMessage"] ?? false;
            return reply;
        }
    }
}
