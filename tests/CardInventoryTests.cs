using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.quaretra.project.client.command;
using com.quaretra.project.client.model.account;
using com.quaretra.project.client.model.type;
using com.quaretra.project.client.storage;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

namespace Tests
{
    /// <summary>The game's commands as a seeded user sends them, against a stand-in server on a free port.</summary>
    public abstract class SeededUserTests : IDisposable
    {
        protected readonly StandInServer server;

        /// <summary>
        /// Every test instance gets its own server. Because Client's settings are static, they
        /// always hold the values of the most recently constructed test.
        /// </summary>
        protected SeededUserTests()
        {
            int port = Host.FreePort();
            server = Host.StartServer(port);
            Client.endpoint = "http://localhost:" + port + "/api";
            Client.userObjectID = 1001;
            Client.accessToken = "token-1001";
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// This is the server's live state, not a copy, so it already shows the effect of every
        /// answered command. The card helpers below always read the user at index 0.
        /// </summary>
        protected JObject User(int index = 0)
        {
            return (JObject)server.State["Users"][index];
        }

        /// <summary>
        /// Gives null when the user has no card with that id, which is how a sold or consumed card
        /// shows up.
        /// </summary>
        protected JObject Card(long objectID)
        {
            return User()["Cards"].Cast<JObject>().FirstOrDefault(card => (long)card["objectID"] == objectID);
        }

        /// <summary>
        /// Returns the ids in the order the cards sit in the user's array, so the tests compare
        /// ordered arrays rather than sets.
        /// </summary>
        protected long[] Equipped()
        {
            return User()["Cards"].Where(card => (bool)card["equip"]).Select(card => (long)card["objectID"]).ToArray();
        }

        /// <summary>Calls NetworkHandler.updateDispose, as Update does every frame, until the requests are answered.</summary>
        protected static void Done(params Client.NetworkHandler[] sent)
        {
            // SpinUntil gives false after 5000 ms, so a request that is never answered fails the
            // assert instead of hanging the test run.
            Assert.True(SpinWait.SpinUntil(() => { Client.NetworkHandler.updateDispose(); return sent.All(handle => handle.isDone); }, 5000));
        }
    }

    public class CardInventoryTests : SeededUserTests
    {
        [Fact]
        public void EquipMultiEquipUnequipAndSellChangeTheUsersCards()
        {
            // The expected result is {5, 6}: equipping card 6 adds it beside card 5, which was
            // already equipped.
            Done(CardInventory.equip(null, 6));
            Assert.Equal(new long[] { 5, 6 }, Equipped());
            // multiEquip replaces the whole equipped set. Cards 5 and 6 go off and cards 7 and 9
            // come on.
            Done(CardInventory.multiEquip(null, new long[] { 7, 9 }));
            Assert.Equal(new long[] { 7, 9 }, Equipped());
            Done(CardInventory.unequip(null, 9));
            Assert.Equal(new long[] { 7 }, Equipped());
            // The handler is kept in a variable so that isSucceed can be read once Done returns.
            var sold = CardInventory.sell(null, 7);
            Done(sold);
            Assert.True(sold.isSucceed);
            Assert.Null(Card(7));
        }

        [Fact]
        public void UpgradeAndIntensifyGiveTheResultAndNullOnFailure()
        {
            // Results are collected in callback order, so results[3] belongs to the fourth
            // request, the upgrade that fails.
            var results = new List<CardIntensify>();
            Action<Client.NetworkHandler, CardIntensify> keep = (handle, result) => results.Add(result);
            Done(CardInventory.upgrade(keep, 9, 0, 7));
            Done(CardInventory.intensify(keep, 9, 10, 6));
            // This intensify also carries a tutorial step, which the server stores on the user and
            // which is checked as 2 below.
            Done(CardInventory.intensify(keep, 5, 0, (TutorialStep)2));
            Assert.All(results, Assert.NotNull);
            Assert.Equal(3, (int)Card(9)["grade"]);
            Assert.Equal(4, (int)Card(9)["level"]);
            Assert.Null(Card(6));
            Assert.Equal(2, (int)User()["TutorialStep"]);

            // No card has the id 99, so the server answers NoData. The callback still runs, and it
            // receives null.
            var failed = CardInventory.upgrade(keep, 9, 0, 99);
            Done(failed);
            Assert.Equal(Codes.NoData, failed.code);
            Assert.Null(results[3]);
        }

        [Fact]
        public void GetCardListFillsTheStorageBeforeItsCallback()
        {
            var keys = new List<long>();
            // The callback walks Storage<long, Card> from First. It records each key, or -1 where
            // a key differs from its card's objectID. The expected list therefore shows that the
            // storage is already filled when the callback runs, and in which order.
            Done(CardInventory.getCardList(handle =>
            {
                for (var node = Storage<long, Card>.First; node != null; node = node.Next)
                {
                    keys.Add(node.Value.Value.objectID == node.Value.Key ? node.Value.Key : -1);
                }
            }));
            Assert.Equal(new long[] { 5, 6, 7, 9 }, keys);
        }

        [Theory]
        [InlineData(new long[] { 5, 9 }, "[5,9]")]
        [InlineData(new long[0], "[]")]
        public void IdArraysGoAsOneJsonString(long[] ids, string json)
        {
            var equip = CardInventory.multiEquip(null, ids);
            Done(equip);
            var intensify = CardInventory.intensify(null, 6, 0, ids);
            Done(intensify);
            Assert.Equal(json, equip.request.param["CardObjectID"]);
            Assert.Equal(json, intensify.request.param["TargetCardObjectIDList"]);
            Assert.True(equip.isSucceed && intensify.isSucceed);
            Assert.Equal(1 + ids.Length, (int)Card(6)["level"]);
        }

        [Fact]
        public void StorageWalksInOpenOrderAndDisposeAllByTagClosesItsTag()
        {
            // Storage<int, string> and Storage<string, string> are separate static generic types,
            // so the Account tag and the Storage tag are tracked apart. The null open is followed
            // by a second open whose value "x" is the one seen.
            Storage<int, string>.Open(new[] { "ab", "c" }, value => value.Length, "Account");
            Storage<string, string>.Open(null, value => value, "Storage");
            Storage<string, string>.Open(new[] { "x" }, value => value, "Storage");
            var walked = new List<string>();
            for (var node = Storage<int, string>.First; node != null; node = node.Next)
            {
                walked.Add(node.Value.Key + node.Value.Value);
            }
            // The keys are the string lengths, 2 and 1. They are walked in the order the values
            // were given, not sorted by key.
            Assert.Equal(new[] { "2ab", "1c" }, walked);

            // Disposing Account empties only the int-keyed storage. The string-keyed storage,
            // opened under the other tag, keeps its entry until its own tag is disposed.
            DisposeMap.DisposeAllByTag("Account");
            Assert.Equal(0, Storage<int, string>.Count);
            Assert.Null(Storage<int, string>.First);
            Assert.Equal("x", Storage<string, string>.First.Value.Key);
            DisposeMap.DisposeAllByTag("Storage");
            Assert.Equal(0, Storage<string, string>.Count);
        }
    }
}
