// Stages of the user a request names: starting and completing them over the user's "Records" and "Challenge",
// the rewards in "StageCompleteRewards" and "TutorialRewards", the tutorial step and the music download log.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public sealed class GameController
    {
        private readonly JObject state;

        public GameController(JObject state)
        {
            this.state = state;
        }

        /// <summary>The started music is answered as the musicID the completion sends back as SessionID.</summary>
        public Reply StageStart(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                user["PlayingMusicID"] = (short)request["MusicID"];
                return Reply.Ok(new JObject { { "musicID", user["PlayingMusicID"] }, { "challenge", user["Challenge"] } });
            });
        }

        /// <summary>Completes the started music: its record keeps the best score.</summary>
        public Reply StageComplete(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                int session = (int)request["SessionID"];
                if (session <= 0 || session != ((int?)user["PlayingMusicID"] ?? 0))
                {
                    return Reply.Fail(Codes.NotStarted);
                }
                user["PlayingMusicID"] = 0;
                var records = (JArray)user["Records"];
                var record = records.Cast<JObject>().FirstOrDefault(row => (int)row["musicID"] == session);
                if (record == null)
                {
                    record = new JObject { { "musicID", session }, { "score", 0 } };
                    records.Add(record);
                }
                record["score"] = Math.Max((int)record["score"], (int)request["Score"]);
                return Reply.Ok(new JObject { { "StageCompleteRewardList", state["StageCompleteRewards"] } });
            });
        }

        public Reply TutorialStepComplete(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                user["TutorialStep"] = request["Step"];
                var rewards = state["TutorialRewards"][(string)request["Step"]] ?? new JArray();
                return Reply.Ok(new JObject { { "TutorialCompleteList", rewards } });
            });
        }

        public Reply GetStageStatus(JObject request)
        {
            return AccessToken.Serve(state, request, user => Reply.Ok(new JObject { { "musicList", user["Records"] }, { "challenge", user["Challenge"] } }));
        }

        public Reply GiveUpChallenge(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                user["Challenge"]["musicID"] = 0;
                return Reply.Ok();
            });
        }

        public Reply CreateMusicDownloadLog(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                ((JArray)user["MusicDownloads"]).Add(request["MusicID"]);
                return Reply.Ok();
            });
        }
    }
}
