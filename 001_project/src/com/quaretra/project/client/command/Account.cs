/*
 * Sends the signed-in user's account requests: checking and changing a nickname, changing language
 * and profile image, looking a user up by nickname, the message list, and leaving. Each static
 * method builds a Hashtable that holds the user id and access token from Client plus its own
 * fields. It passes that table, with the controller and action names, to the shared client and
 * returns the NetworkHandler it gets back. The response later reaches the caller through the
 * wrapped callback. Two of the methods do work before the callback: one turns the result into a
 * User, the other loads the messages into storage.
 */
using NetworkHandler = Client.NetworkHandler;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using com.quaretra.project.client.model.account;
using com.quaretra.project.client.storage;

namespace com.quaretra.project.client.command
{
    /// <summary>
    /// Static helpers that each send one Account request for the signed-in user and hand the
    /// NetworkHandler back to the caller's callback.
    /// </summary>
    public class Account : ICommand
    {
        /// <summary>
        /// Instances carry no state; every method is static and sends through the client inherited
        /// from ICommand.
        /// </summary>
        public Account() : base()
        {
        }

        /// <summary>
        // 닉네임 검사
        /// </summary>
        public static NetworkHandler isValidNickname(Action<NetworkHandler> callback, string nickname)
        {
            // The Hashtable is built when this method is called, so the user id and access token
            // are the ones Client holds at that moment, not when the response arrives.
            return client.request((NetworkHandler handle) =>
            {
                // The callback may be null: the request is still sent, and its response simply
                // goes unread.
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "Account", "IsValidNickname",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"Nickname", nickname},
            });
        }

        /// <summary>
        // 닉네임 변경
        /// </summary>
        public static NetworkHandler changeNickname(Action<NetworkHandler> callback, string nickname)
        {
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "Account", "ChangeNickname",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"Nickname", nickname},
            });
        }

        /// <summary>
        // 언어 변경
        /// </summary>
        public static NetworkHandler changeLanguage(Action<NetworkHandler> callback, Int16 language)
        {
            // language is an Int16 and goes into the table as that type, under Language.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "Account", "ChangeLanguage",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"Language", language},
            });
        }

        /// <summary>
        // 프로필 이미지 변경
        /// </summary>
        public static NetworkHandler changeProfileImage(Action<NetworkHandler> callback, Int16 artistCode)
        {
            // The parameter is named artistCode, but it is sent under the ProfileImage key.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "Account", "ChangeProfileImage",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"ProfileImage", artistCode},
            });
        }

        /// <summary>
        // 닉네임으로 유저 검색
        /// </summary>
        public static NetworkHandler getUserDataWithNickname(Action<NetworkHandler, User> callback, string nickname)
        {
            // The callback always fires, with a null User when the request failed.
            return client.request((NetworkHandler handle) =>
            {
                User result = null;
                if (handle.isSucceed)
                {
                    // On success the result is expected to be a JSON object; the cast throws if it
                    // is anything else.
                    JObject from = (JObject)handle.response.result;
                    // ToObject maps the object's properties onto a new User by Newtonsoft's usual
                    // name matching.
                    result = from.ToObject<User>();
                }
                if (callback != null)
                {
                    callback(handle, result);
                }
            }, false, "Account", "GetUserDataWithNickname",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"Nickname", nickname},
            });
        }

        /// <summary>
        // 메시지 목록
        /// </summary>
        public static NetworkHandler getMessageList(Action<NetworkHandler> callback)
        {
            // On success the messages are loaded into storage, under the "Account" tag that
            // UserControl opens them with, before the callback runs.
            return client.request((NetworkHandler handle) =>
            {
                if (handle.isSucceed)
                {
                    JObject from = (JObject)handle.response.result;
                    // The messages are read from the MessageList array inside the result object.
                    JArray messageList = (JArray)from["MessageList"];
                    Storage<long, Message>.Open(messageList.ToObject<Message[]>(),
                    delegate (Message v)
                    {
                        // Each message is keyed by its objectID.
                        return v.objectID;
                    }, "Account");
                }
                // The callback runs after storage is loaded on success, and also on failure, when
                // this method leaves storage untouched.
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "Account", "GetMessageList",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
            });
        }

        /// <summary>
        // 탈퇴
        /// </summary>
        public static NetworkHandler leave(Action<NetworkHandler> callback, string auth, string accountCode, string password)
        {
            // Besides the usual id and token, leaving sends the auth, account code and password
            // exactly as given.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "Account", "Leave",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"Auth", auth},
                {"AccountCode", accountCode},
                {"Password", password},
            });
        }
    }
}
