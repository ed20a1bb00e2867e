// Stages of the user a request names: starting and completing them over the user's "Records" and "Challenge",
// the rewards in "StageCompleteRewards" and "TutorialRewards" (a card pack's cards become the user's), the tutorial
// step and the music download log.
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
                return Reply.Ok(new JObject { { "StageCompleteRewardList", Give(user, state["StageCompleteRewards"]) } });
            });
        }

        public Reply TutorialStepComplete(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                user["TutorialStep"] = request["Step"];
                var rewards = state["TutorialRewards"][(string)request["Step"]] ?? new JArray();
                return Reply.Ok(new JObject { { "TutorialCompleteList", Give(user, rewards) } });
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

        /// <summary>The rewards as given: each card a reward's context lists is added to the user's cards under a new objectID.</summary>
        private JToken Give(JObject user, JToken rewards)
        {
            var given = rewards.DeepClone();
            long id = state["Users"].SelectMany(u => u["Cards"]).Select(card => (long)card["objectID"]).DefaultIfEmpty(0).Max();
            foreach (var card in given.OfType<JObject>().SelectMany(reward => reward["context"] as JArray ?? new JArray()).Cast<JObject>())
            {
                card["objectID"] = ++id;
                ((JArray)user["Cards"]).Add(card.DeepClone());
            }
            return given;
        }
    }
}
