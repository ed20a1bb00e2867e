// The account of the user a request names: nickname checks and changes, language and profile image, lookup by
// nickname, the message list and leaving, over the "Users" of data.json.
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Server
{
    public sealed class AccountController
    {
        /// <summary>A nickname is 2 to 12 letters or digits.</summary>
        private static readonly Regex NicknameRule = new Regex(@"^[\p{L}\p{N}]{2,12}$");

        private readonly JObject state;

        public AccountController(JObject state)
        {
            this.state = state;
        }

        public Reply IsValidNickname(JObject request)
        {
            return AccessToken.Serve(state, request, user => Check((string)request["Nickname"]) ?? Reply.Ok());
        }

        public Reply ChangeNickname(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                string nickname = (string)request["Nickname"];
                var failed = Check(nickname);
                if (failed != null)
                {
                    return failed;
                }
                user["Nickname"] = nickname;
                return Reply.Ok();
            });
        }

        public Reply ChangeLanguage(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                user["Language"] = (short)request["Language"];
                return Reply.Ok();
            });
        }

        public Reply ChangeProfileImage(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                user["ProfileImage"] = (short)request["ProfileImage"];
                return Reply.Ok();
            });
        }

        public Reply GetUserDataWithNickname(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                var found = state["Users"].FirstOrDefault(row => (string)row["Nickname"] == (string)request["Nickname"]);
                return found == null
                    ? Reply.Fail(Codes.UnknownUser)
                    : Reply.Ok(new JObject { { "objectID", found["UserObjectID"] }, { "nickname", found["Nickname"] } });
            });
        }

        public Reply GetMessageList(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                user["NewMessage"] = false;
                return Reply.Ok(new JObject { { "MessageList", user["Messages"] } });
            });
        }

        /// <summary>The user is removed when the saved account and the password are the user's.</summary>
        public Reply Leave(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                if ((string)request["Auth"] != (string)user["Auth"] || (string)request["AccountCode"] != (string)user["AccountCode"]
                    || (string)request["Password"] != (string)user["AccountPassword"])
                {
                    return Reply.Fail(Codes.WrongAccessToken);
                }
                user.Remove();
                return Reply.Ok();
            });
        }

        /// <summary>Fails a nickname that breaks the rule or that a user already has.</summary>
        private Reply Check(string nickname)
        {
            if (nickname == null || !NicknameRule.IsMatch(nickname))
            {
                return Reply.Fail(Codes.BadNickname);
            }
            if (state["Users"].Any(row => (string)row["Nickname"] == nickname))
            {
                return Reply.Fail(Codes.DuplicatedNickname);
            }
            return null;
        }
    }
}
