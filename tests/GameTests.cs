/*
 * Runs Game and CardInventory commands against the seeded server that SeededUserTests provides. It
 * checks what the callbacks receive and the user data that User() reads back afterward. Each sent
 * handle goes to Done before anything is asserted, and values gathered in callbacks are read only
 * after that. Some tests choose a seeded user by setting Client.userObjectID and
 * Client.accessToken. One test replaces server.State to choose the rewards that stageComplete
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.quaretra.project.client.command;
using com.quaretra.project.client.model.account;
using com.quaretra.project.client.storage;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;
using Record = com.quaretra.project.client.model.account.Record;

namespace Tests
{
    public class GameTests : SeededUserTests
    {
        /// <summary>
        /// Runs stageStart and then stageComplete. The order matters because stageComplete sends
        /// the session that stageStart kept, and the SessionID assertion checks this: the 101 given
        /// to stageStart comes back as the sent SessionID. The helper returns the headphone count
        /// from the completion callback and passes out the reward list.
        /// </summary>
        private int Complete(out List<RecentProvide> rewards)
        {
            Done(Game.stageStart(null, 101, 2));
            List<RecentProvide> given = null;
            int headphone = -1;
            var sent = Game.stageComplete((handle, list, gift) => { given = list; headphone = gift; }, 900000, 1, 2, 3, 4, 5, 9, true);
            Done(sent);
            Assert.Equal(101, sent.request.param["SessionID"]);
            rewards = given;
            return headphone;
        }

        [Fact]
        public void StageStartKeepsTheSessionThatStageCompleteSends()
        {
            Challenge challenge = null;
            Done(Game.stageStart((handle, given) => challenge = given, 101, 2));
            Assert.Equal(102, challenge.musicID);
            Assert.Equal(101, Client.sessionID);

            List<RecentProvide> rewards;
            // The seeded rewards give 2 headphones and three tags in the server's order. The
            // 900000 score that Complete sends is stored as the user's first record.
            Assert.Equal(2, Complete(out rewards));
            Assert.Equal(new[] { "stageClear", "leagueGiftHeadPhone", "stageClear" }, rewards.Select(reward => reward.tag));
            Assert.Equal(900000, (int)User()["Records"][0]["score"]);
        }

        /// <summary>
        /// The first case expects 4 even though an exact leagueGiftHeadPhone tag with quantity 3
        /// comes later, so the earlier leagueGiftHeadPhone_2 entry is the one that counts. The
        /// second case has a null entry and no such tag, which gives 0.
        /// </summary>
        [Theory]
        [InlineData("[{'tag': 'stageClear', 'quantity': 20}, {'tag': 'leagueGiftHeadPhone_2', 'quantity': 4}, {'tag': 'leagueGiftHeadPhone', 'quantity': 3}]", 4)]
        [InlineData("[null, {'tag': 'stageClear', 'quantity': 20}]", 0)]
        public void TheFirstRewardTaggedLeagueGiftHeadPhoneGivesTheQuantity(string rewards, int headphone)
        {
            // Replaces what the server returns as stageComplete rewards with this case's JSON.
            // JArray.Parse accepts the single quotes.
            server.State["StageCompleteRewards"] = JArray.Parse(rewards);
            List<RecentProvide> given;
            Assert.Equal(headphone, Complete(out given));
        }

        [Fact]
        public void TutorialStepCompleteGivesItsRewardList()
        {
            List<RecentProvide> rewards = null;
            Done(Game.tutorialStepComplete((handle, list) => rewards = list, 1));
            Assert.Equal(10, rewards.Single().quantity);
            Assert.Equal(1, (int)User()["TutorialStep"]);
        }

        /// <summary>
        /// User 1001 has a running challenge on music 102 and records 101 and 102. User 1002 has no
        /// challenge, which the test maps from null to 0, and has one record.
        /// </summary>
        [Theory]
        [InlineData(1001, 102, new short[] { 101, 102 })]
        [InlineData(1002, 0, new short[] { 101 })]
        public void GetStageStatusFillsTheRecordsAndGivesARunningChallenge(long user, short challengeMusic, short[] records)
        {
            Client.userObjectID = user;
            Client.accessToken = "token-" + user;
            Challenge challenge = null;
            var keys = new List<short>();
            Done(Game.getStageStatus((handle, given) =>
            {
                challenge = given;
                // The storage list is walked inside the callback, so the records are already
                // stored when the callback runs.
                for (var node = Storage<short, Record>.First; node != null; node = node.Next)
                {
                    keys.Add(node.Value.Key);
                }
            }));
            Assert.Equal(challengeMusic, challenge == null ? (short)0 : challenge.musicID);
            Assert.Equal(records, keys);
        }

        [Fact]
        public void GiveUpChallengeAndCreateMusicDownloadLogChangeWhatTheyName()
        {
            var giveUp = Game.giveUpChallenge(null);
            var log = Game.createMusicDownloadLog(null, 102);
            Done(giveUp, log);
            Assert.True(giveUp.isSucceed && log.isSucceed);
            Assert.Equal(0, (int)User()["Challenge"]["musicID"]);
            // The expected list keeps 101 ahead of the 102 that createMusicDownloadLog adds.
            // giveUpChallenge has already reset the challenge's musicID to 0.
            Assert.Equal(new[] { 101, 102 }, User()["MusicDownloads"].Select(music => (int)music));
        }

        [Fact]
        public void AWrongAccessTokenGivesEveryCommandAFailedHandle()
        {
            // The token names user 1002 while userObjectID is left unchanged, so every request
            // carries a token that does not match.
            Client.accessToken = "token-1002";
            var results = new List<object>();
            var sent = new[]
            {
                CardInventory.equip(null, 6), CardInventory.multiEquip(null, new long[] { 6 }), CardInventory.unequip(null, 5),
                CardInventory.sell(null, 5), CardInventory.getCardList(null),
                CardInventory.upgrade((handle, result) => results.Add(result), 9, 0, 7),
                CardInventory.intensify((handle, result) => results.Add(result), 9, 0, 6),
                Game.stageStart((handle, result) => results.Add(result), 101, 2),
                Game.stageComplete((handle, result, headphone) => results.Add(result), 1, 0, 0, 0, 0, 0, 5, false),
                Game.tutorialStepComplete((handle, result) => results.Add(result), 1),
                Game.getStageStatus((handle, result) => results.Add(result)),
                Game.giveUpChallenge(null), Game.createMusicDownloadLog(null, 102),
            };
            Done(sent);
            Assert.All(sent, handle => Assert.Equal(Codes.WrongAccessToken, handle.code));
            // Six callbacks take a result. Each one is still called and adds null, so the list
            // equals six nulls.
            Assert.Equal(new object[6], results);
            // The server stayed unchanged: card 5 is still the only equipped card, and the user
            // still has 4 cards despite the sell, upgrade and intensify calls.
            Assert.Equal(new long[] { 5 }, Equipped());
            Assert.Equal(4, User()["Cards"].Count());
        }
    }
}
