/*
 * Sends the play-session requests of the "Game" group through client.request with the user id and
 * access token: starting and finishing a stage, tutorial progress, stage status, giving up a
 * challenge and logging music downloads. stageStart stores the id the server returns in
 * Client.sessionID, and stageComplete later reads it back, so the two must run in that order.
 * Successful responses are deserialized with Newtonsoft into small private response classes,
 * reward lists or Storage entries before the caller's optional callback runs. Failures hand the
 * callback null or zero results.
 */
using NetworkHandler = Client.NetworkHandler;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using com.quaretra.project.client.model.account;
using com.quaretra.project.client.model.type;
using com.quaretra.project.client.storage;

namespace com.quaretra.project.client.command
{
    /// <summary>
    /// Static request builders only; there are no instance fields.
    /// </summary>
    public class Game : ICommand
    {
        public Game() : base()
        {
        }

        /// <summary>
        /// Shape of the StageStart result. ToObject fills these properties from the JSON keys, and
        /// Newtonsoft's default matching ignores the case of the names.
        /// </summary>
        private class StageStartResponse
        {
            public long musicID { get; set; }
            public Challenge challenge { get; set; }
        }

        /// <summary>
        /// Shape of the GetStageStatus result: the record for each music and the current challenge.
        /// </summary>
        private class StageStatusResponse
        {
            public Record[] musicList { get; set; }
            public Challenge challenge { get; set; }
        }

        /// <summary>
        // 스테이지開始
        /// </summary>
        public static NetworkHandler stageStart(Action<NetworkHandler, Challenge> callback, Int16 musicCode, Int16 difficult)
        {
            return client.request((NetworkHandler handle) =>
            {
                // Remains null on failure, so the callback then receives (handle, null).
                Challenge result = null;
                if (handle.isSucceed)
                {
                    JObject from = (JObject)handle.response.result;
                    StageStartResponse response = from.ToObject<StageStartResponse>();
                    result = response.challenge;

                    // The musicID the server returns is stored as the session id that
                    // stageComplete sends back as SessionID, so StageStart must succeed before
                    // StageComplete is called; the cast to int truncates any id above
                    // int.MaxValue. On failure Client.sessionID is left from the previous stage.
                    Client.sessionID = (int)response.musicID;
                }
                if (callback != null)
                {
                    callback(handle, result);
                }
            }, false, "Game", "StageStart",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"MusicID", musicCode},
                {"Difficult", difficult},
            });
        }

        /// <summary>
        // 스테이지終了
        /// </summary>
        public static NetworkHandler stageComplete(Action<NetworkHandler, List<RecentProvide>, int> callback, int score, Int16 miss, Int16 good, Int16 perfect, Int16 sPerfect, Int16 combo, long leaderCardObjectID, bool missionVerify)
        {
            // Client.sessionID is read when the Hashtable below is built, which happens at call
            // time. It therefore holds the value left by the most recent successful stageStart.
            return client.request(
            (NetworkHandler handle) =>
            {
                List<RecentProvide> stageRewardList = null;
                // Stays 0 when the request fails, when the result is null or when no reward
                // matches.
                int giftHeadphone = 0;

                if (handle.isSucceed)
                {
                    // A successful response may carry no result. In that case stageRewardList
                    // stays null and the callback gets (handle, null, 0).
                    if (handle.response.result != null)
                    {
                        JObject from = (JObject)handle.response.result;
                        Hashtable result = from.ToObject<Hashtable>();
                        JArray rewardList = (JArray)result["StageCompleteRewardList"];
                        stageRewardList = rewardList.ToObject<List<RecentProvide>>();

                        // Find reward
                        if (stageRewardList != null)
                        {
                            for (int i = 0; i < stageRewardList.Count; i++)
                            {
                                RecentProvide reward = stageRewardList[i];

                                if (reward == null)
                                    continue;

                                // Contains is a case-sensitive substring match, and the break
                                // keeps only the first match. For example, the rewards [null, {tag
                                // "gold"}, {tag "leagueGiftHeadPhone_a", quantity 3}, {tag
                                // "leagueGiftHeadPhone_b", quantity 5}] skip the null, pass over
                                // "gold" and yield 3.
                                if (reward.tag.Contains("leagueGiftHeadPhone"))
                                {
                                    giftHeadphone = reward.quantity;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (callback != null)
                {
                    // The full reward list is passed on as well, and it still includes the matched
                    // headphone entry.
                    callback(handle, stageRewardList, giftHeadphone);
                }
            },
                true, "Game", "StageComplete",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"SessionID", Client.sessionID},
                {"Score", score},
                {"Miss", miss},
                {"Good", good},
                {"Perfect", perfect},
                {"SPerfect", sPerfect},
                {"Combo", combo},
                {"LeaderCardObjectID", leaderCardObjectID},
                {"MissionVerify", missionVerify},
            });
        }

        /// <summary>
        // 튜토리얼 스텝 completed
        /// </summary>
        public static NetworkHandler tutorialStepComplete(Action<NetworkHandler, List<RecentProvide>> callback, Int16 step)
        {
            return client.request(
            (NetworkHandler handle) =>
            {
                // Stays null unless the request succeeds and carries a result; the completed items
                // are read from the "TutorialCompleteList" key.
                List<RecentProvide> list = null;
                if (handle.isSucceed)
                {
                    if (handle.response.result != null)
                    {
                        JObject from = (JObject)handle.response.result;
                        Hashtable result = from.ToObject<Hashtable>();
                        JArray completeList = (JArray)result["TutorialCompleteList"];
                        list = completeList.ToObject<List<RecentProvide>>();
                    }
                }
                if (callback != null)
                {
                    callback(handle, list);
                }
            }, false, "Game", "TutorialStepComplete",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"Step", step},
            });

        }

        /// <summary>
        // 스테이지 상태 확인
        /// </summary>
        public static NetworkHandler getStageStatus(Action<NetworkHandler, Challenge> callback)
        {
            return client.request(
            (NetworkHandler handle) =>
            {
                Challenge result = null;
                Record[] records = null;
                if (handle.isSucceed)
                {
                    JObject from = (JObject)handle.response.result;
                    StageStatusResponse response = from.ToObject<StageStatusResponse>();
                    records = response.musicList;
                    // A challenge whose musicID is 0 or below is treated as no challenge in
                    // progress. The callback then receives null even though the response held a
                    // Challenge object.
                    if (response.challenge.musicID > 0)
                    {
                        result = response.challenge;
                    }
                    // The music records are stored, keyed by musicID, whether or not a challenge
                    // is active, and always before the callback runs.
                    Storage<short, Record>.Open(records,
                    delegate (Record v)
                    {
                        return v.musicID;
                    }, "Storage");
                }
                if (callback != null)
                {
                    callback(handle, result);
                }
            }, false, "Game", "GetStageStatus",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
            });
        }

        /// <summary>
        // 챌린지 포기
        /// </summary>
        public static NetworkHandler giveUpChallenge(Action<NetworkHandler> callback)
        {
            // Only forwards the handle; no local state such as Client.sessionID is cleared here.
            return client.request(
            (NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "Game", "GiveUpChallenge",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
            });
        }

        /// <summary>
        // 다운로드 로그기록
        /// </summary>
        public static NetworkHandler createMusicDownloadLog(Action<NetworkHandler> callback, Int32 musicId)
        {
            // musicId is an Int32 here, while stageStart sends an Int16 under the same MusicID
            // key.
            return client.request(
            (NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "Game", "CreateMusicDownloadLog",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"MusicID", musicId},
            });
        }
    }
}
