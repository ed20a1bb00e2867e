/*
 * Tests the reward flow. AddRewards groups rewards by tag and puts card packs into the inventory.
 * AddParams queues popups, and Open shows them one at a time, crediting the user as each one
 * closes. Before each test the constructor opens user 1001, fetches its cards and opens the
 * inventory. Dispose destroys any popup still open, clears the static new-message flags and closes
 * the user. Give feeds rewards, then a param, then calls Open with a callback that sets done.
 * Press waits for the next popup, checks its skin and clicks it. Stage plays a stage against the
 * seeded server and turns the rewards it returns into Data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.quaretra.project.app.control;
using com.quaretra.project.app.control.contents;
using com.quaretra.project.app.view;
using com.quaretra.project.app.view.popup;
using com.quaretra.project.client.command;
using com.quaretra.project.client.model.account;
using com.quaretra.project.client.model.type;
using com.quaretra.project.client.storage;
using Ext.Unity3D.Cdn;
using Newtonsoft.Json.Linq;
using Xunit;
using Data = com.quaretra.project.app.control.contents.ProvideControl.Data;
using Object = UnityEngine.Object;
using Param = com.quaretra.project.app.control.contents.ProvideControl.Param;
using TYPE = com.quaretra.project.app.control.contents.ProvideControl.TYPE;

namespace Tests
{
    /// <summary>Rewards of user 1001, open in UserControl with its cards in the inventory, shown as the game shows them.</summary>
    public class ProvideControlTests : SeededUserTests, IDisposable
    {
        /// <summary>
        /// Set only by the Open callback in Give, so it tells whether the whole popup queue has
        /// finished; tests that open twice reset it in between.
        /// </summary>
        private bool done;

        public ProvideControlTests()
        {
            // The card limit of 200 leaves room for every pack the tests give; the message test
            // lowers it through CardInvenMaxCount to bring up the full-inventory popup.
            UserControl.Open(new Player { objectID = 1001, lastHeadphoneCharge = TimeControl.CurrentTimeMs, maxCardInvenCount = 200 });
            // The card list is fetched before the inventory opens; the equip tests later read the
            // same storage back.
            Done(CardInventory.getCardList(null));
            InventoryControl.Open();
        }

        /// <summary>
        /// Hides the base Dispose and calls it last, so popups and the user are torn down before
        /// the seeded state.
        /// </summary>
        public new void Dispose()
        {
            // Destroys every popup still found, so a test that stops halfway leaves none for the
            // next test's Press to pick up.
            for (Popup left; (left = Object.FindObjectOfType<Popup>()) != null;)
            {
                Object.Destroy(left.gameObject);
            }
            // Both flags are static, and the message test sets them.
            Client.isNewMessage = MessageControl.IsNewInventoryFullMessage = false;
            UserControl.Close();
            base.Dispose();
        }

        /// <summary>A new card (card code 400 + id), as a reward's context lists it.</summary>
        private static JObject NewCard(long id, short artist = 9, int stat = 10)
        {
            // Card code is 400 plus the id, so NewCard(31) has code 431; stats holds the single
            // given stat, and artist defaults to 9.
            return new JObject { { "objectID", id }, { "cardCode", 400 + id }, { "grade", 1 }, { "level", 1 }, { "equip", false },
                { "artistCode", artist }, { "stats", new JArray(stat) } };
        }

        private static JObject[] Cards(int count)
        {
            // Ids start at 31, so Cards(5) gives ids 31 to 35.
            return Enumerable.Range(31, count).Select(id => NewCard(id)).ToArray();
        }

        private static Data Reward(ItemCategory item, int quantity, string tag = "", params JObject[] cards)
        {
            // With no cards, context stays null instead of an empty array, so currency rewards
            // carry no context.
            return new Data(new RecentProvide { tag = tag, item = item, quantity = quantity, context = cards.Length == 0 ? null : new JArray(cards) });
        }

        /// <summary>Plays stage 101 to the end; the server gives its StageCompleteRewards, a pack's cards becoming user 1001's.</summary>
        private Data[] Stage()
        {
            List<RecentProvide> rewards = null;
            // The stage must be started before stageComplete; the completion callback hands over
            // the server's reward list, which CreateList then turns into Data.
            Done(Game.stageStart(null, 101, 2));
            Done(Game.stageComplete((handle, list, headphone) => rewards = list, 900000, 0, 0, 0, 0, 0, 5, false));
            return ProvideControl.CreateList(rewards).ToArray();
        }

        private void Give(TYPE type, params Data[] rewards)
        {
            // Rewards go in before the param of the given type, and Open comes last.
            ProvideControl.AddRewards(rewards.ToList());
            ProvideControl.AddParams(new Param(type, "icon", "title", "OK"));
            ProvideControl.Open(() => done = true);
        }

        /// <summary>Pumps frames (running the answered requests) until a popup shows, checks its skin and presses its button.</summary>
        private static void Press(string skin, int button = 0)
        {
            // Each frame first runs the network handler's updateDispose, so replies to requests
            // that the popups send are handled while waiting.
            Host.Until(() => { Client.NetworkHandler.updateDispose(); return Object.FindObjectOfType<Popup>() != null; });
            var popup = Object.FindObjectOfType<Popup>();
            Assert.Equal(skin, popup.gameObject.name);
            // Button 0 by default; the card-get popups are pressed with 2.
            popup.OnClickButton(button);
        }

        [Fact]
        public void AddRewardsKeepsEachTagApartAndPutsPacksInTheInventoryAtOnce()
        {
            // Three of these five rewards carry the "shop" tag and five cards in all, which is
            // what the assertions below count.
            var rewards = new List<Data>
            {
                Reward(ItemCategory.DIAMOND, 10, "shop"),
                Reward(ItemCategory.FREE_DIAMOND, 5, "gift"),
                Reward(ItemCategory.CARD_PACK_NORMAL, 5, "shop", Cards(5)),
                Reward(ItemCategory.CARD_PACK_NORMAL, 2, "shop", NewCard(41), NewCard(42)),
                Reward(ItemCategory.CARD_PACK_NORMAL, 1, "shop", NewCard(43)),
            };
            // With the "shop" tag, the gift's free diamonds are left out, giving (10, 0). The pack
            // of 5 becomes one CardPack of 5 cards, and the packs of 2 and 1 are merged into one
            // NormalCardSheet of 3.
            ProvideControl.AddRewards(rewards, "shop");
            var shop = ProvideControl.FindProvide("shop");
            Assert.Null(ProvideControl.FindProvide("gift"));
            Assert.Equal((10, 0), (shop.PaidDiamond, shop.FreeDiamond));
            Assert.Equal(new[] { 5 }, shop.CardPack.Select(raw => raw.CardItems.Length));
            Assert.Equal(new[] { 3 }, shop.NormalCardSheet.Select(raw => raw.CardItems.Length));
            // Card 43 is marked new in the inventory as soon as AddRewards runs, before any popup
            // shows.
            Assert.True(InventoryControl.Map[43].IsNew);

            // With no tag, every reward is kept under "all", so both diamond kinds add up to (10,
            // 5).
            ProvideControl.AddRewards(rewards);
            var all = ProvideControl.FindProvide("all");
            Assert.Equal((10, 5), (all.PaidDiamond, all.FreeDiamond));
        }

        /// <summary>
        /// Normal packs of 5, 10 and 30 map to sprite indices 0, 1 and 2, and premium packs to 3, 4
        /// and 5. A premium pack of 3 and any event pack get -1.
        /// </summary>
        [Theory]
        [InlineData(ItemCategory.CARD_PACK_NORMAL, 5, 0)]
        [InlineData(ItemCategory.CARD_PACK_NORMAL, 10, 1)]
        [InlineData(ItemCategory.CARD_PACK_NORMAL, 30, 2)]
        [InlineData(ItemCategory.CARD_PACK_PREMIUM, 5, 3)]
        [InlineData(ItemCategory.CARD_PACK_PREMIUM, 10, 4)]
        [InlineData(ItemCategory.CARD_PACK_PREMIUM, 30, 5)]
        [InlineData(ItemCategory.CARD_PACK_PREMIUM, 3, -1)]
        [InlineData(ItemCategory.CARD_PACK_EVENT, 5, -1)]
        public void PackSpriteIndexFollowsTheQuantityAndOtherPacksBecomeSheets(ItemCategory item, int quantity, int index)
        {
            ProvideControl.AddRewards(new List<Data> { Reward(item, quantity, "", Cards(1)) });
            var all = ProvideControl.FindProvide("all");
            var sheets = all.NormalCardSheet.Concat(all.PremiumCardSheet).Concat(all.EventCardSheet);
            // A reward that is not a CardPack must be the one card sheet; Single throws if there
            // is none or more than one.
            Assert.Equal(index, (all.CardPack.FirstOrDefault() ?? sheets.Single()).PackSpriteIndex);
        }

        [Fact]
        public void AddParamsExpandsAllFromCardToNicknameChanger()
        {
            // Unlock is queued first, so All's expansion is appended after it in the order Card,
            // Cash, Gold, Ticket, NicknameChanger. Each expanded param copies All's icon, title,
            // button text and message.
            ProvideControl.AddParams(new Param(TYPE.Unlock, "lock", "unlocked", "OK"));
            ProvideControl.AddParams(new Param(TYPE.All, "icon", "title", "OK", "{0}"));
            Assert.Equal(new[] { TYPE.Unlock, TYPE.Card, TYPE.Cash, TYPE.Gold, TYPE.Ticket, TYPE.NicknameChanger }, ProvideControl.ViewList.Select(p => p.type));
            Assert.All(ProvideControl.ViewList.Skip(1), p => Assert.Equal(("icon", "title", "OK", "{0}"), (p.icon, p.title, p.btnOkText, p.message)));
        }

        [Fact]
        public void OpenShowsOnePopupAtATimeCreditingItWhenItClosesAndSkipsEmptyOnes()
        {
            // Burning-time and comeback rhythm points (20 and 30) are added later to the free
            // rhythm points of the popup that shows them.
            ProvideControl.AddBurningTimeBonusRhythmPoint(Reward(ItemCategory.FREE_RHYTHM_POINT, 20));
            ProvideControl.AddComebackBonusRhythmPoint(Reward(ItemCategory.FREE_RHYTHM_POINT, 30));
            ProvideControl.AddParams(new Param(TYPE.Cash, null, null, null));
            // Four params are queued in all (Cash, NicknameChanger, Gold and Give's Ticket), but
            // only three popups show: NicknameChanger has no reward, so it is skipped.
            ProvideControl.AddParams(new Param(TYPE.NicknameChanger, null, null, null, "{0}"));
            ProvideControl.AddParams(new Param(TYPE.Gold, null, null, null));
            Give(TYPE.Ticket, Reward(ItemCategory.DIAMOND, 10), Reward(ItemCategory.FREE_DIAMOND, 5), Reward(ItemCategory.RHYTHM_POINT, 3),
                Reward(ItemCategory.FREE_RHYTHM_POINT, 4), Reward(ItemCategory.HEADPHONE, 1), Reward(ItemCategory.FREE_HEADPHONE, 2));
            // Nothing is credited before a popup closes.
            Assert.Equal(0, UserControl.Diamond);
            Press("Custom/Popup_Reward");
            Assert.Equal((10, 5, 0), (UserControl.PaidDiamond, UserControl.FreeDiamond, UserControl.RhythmPoint));
            Press("Custom/Popup_Reward");
            // Free rhythm points: 4 from the reward plus 20 and 30 from the bonuses gives 54.
            Assert.Equal((3, 4 + 20 + 30, 0), (UserControl.PaidRhythmPoint, UserControl.FreeRhythmPoint, UserControl.Headphone));
            // The callback waits for the last popup in the queue.
            Assert.False(done);
            Press("Custom/Popup_Reward");
            Assert.Equal((1, 2, true), (UserControl.PaidHeadphone, UserControl.FreeHeadphone, done));
            Assert.Null(Object.FindObjectOfType<Popup>());

            done = false;
            ProvideControl.AddParams(new Param(TYPE.Cash, null, null, null));
            // A tag with no rewards shows no popup; the callback runs at once and the queued Cash
            // param is dropped.
            ProvideControl.Open(() => done = true, "noSuchTag");
            Assert.True(done);
            Assert.Empty(ProvideControl.ViewList);
        }

        /// <summary>The stage's pack: card 306 of artist 1 (stats 120, beating card 5's 100) and 307 of artist 2, given ids 23 and 24.</summary>
        [Fact]
        public void TheStagePackPreloadsItsImagesThenEquipsTheBetterCardsThenShowsTheGradeUp()
        {
            // Points the first card of the stage pack at the local server, so its preload shows up
            // in the server log.
            server.State["StageCompleteRewards"][2]["context"][0]["largeImage"] = "http://localhost:" + server.Port + "/cdn/card/306.png";
            Give(TYPE.Card, Stage());
            // A loading indicator covers the image preload before any popup shows.
            Assert.NotNull(Object.FindObjectOfType<LoadingIndicator>());
            Press("Custom/Popup_New_1Card_Get", 2);
            Assert.Contains(server.Log, line => line.StartsWith("GET /cdn/card/306.png"));
            // The preloaded image is stored under the card image folder, named by its card code.
            Assert.True(File.Exists(Path.Combine(WWWFile.InstallRoot, AssetPathControl.PATH_FOLDER_IMAGE_CARD, "306")));
            // The grade-up popup follows the card-get popup; only after it closes does the
            // callback run and the indicator go away.
            Press("Custom/Popup_CardBook_Gradeup");
            Assert.True(done);
            Assert.Null(Object.FindObjectOfType<LoadingIndicator>());

            var equipped = new List<long>();
            Done(CardInventory.getCardList(null));
            // Walks Storage<long, Card> from First and collects the keys of equipped cards, in
            // storage order.
            for (var node = Storage<long, Card>.First; node != null; node = node.Next)
            {
                if (node.Value.Value.equip)
                {
                    equipped.Add(node.Value.Key);
                }
            }
            // Ids 23 and 24 are the stage's two new cards: 306 beats card 5 for artist 1, and 307
            // has no rival for artist 2.
            Assert.Equal(new long[] { 23, 24 }, equipped);
        }

        [Theory]
        [InlineData(1, "Custom/Popup_New_1Card_Get")]
        [InlineData(4, "Custom/Popup_New_1Card_Get")]
        [InlineData(5, "Custom/Popup_New_5Card_Get")]
        [InlineData(7, "Custom/Popup_New_Card_Get")]
        [InlineData(20, "Custom/Popup_New_10Card_Get")]
        public void CardGetPopupSkinFollowsTheCardCount(int count, string skin)
        {
            // 1 to 4 cards use the single-card skin, 5 the five-card skin, 7 the generic skin, and
            // 20 the ten-card skin; the grade-up popup always follows.
            Give(TYPE.Card, Reward(ItemCategory.CARD_PACK_SPECIAL, count, "", Cards(count)));
            Press(skin);
            Press("Custom/Popup_CardBook_Gradeup");
            Assert.True(done);
        }

        /// <summary>Card 5 of artist 1, stats 100, is equipped; the stage's pack holds the cards given as artist:stat, which the server numbers 23, 24, ...</summary>
        [Theory]
        [InlineData("1:150 1:170 2:50", new long[] { 24, 25 })]
        [InlineData("1:90 1:80 2:50", new long[] { 5, 25 })]
        [InlineData("1:150 1:150", new long[] { 23 })]
        [InlineData("1:90", new long[] { 5 })]
        public void EquipPicksPerArtistTheStrongestNewCardThatBeatsTheEquippedOne(string cards, long[] equipped)
        {
            // Parses each "artist:stat" pair; "1:150" gives a card of artist 1 with stat 150. The
            // id is 0 because the server assigns the ids.
            var list = cards.Split(' ').Select(card => NewCard(0, short.Parse(card.Split(':')[0]), int.Parse(card.Split(':')[1]))).ToArray();
            // Replaces every stage reward with one special pack that holds just these cards.
            server.State["StageCompleteRewards"] = new JArray(new JObject { { "tag", "stageClear" }, { "item", "CARD_PACK_SPECIAL" }, { "quantity", list.Length }, { "context", new JArray(list) } });
            Give(TYPE.Card, Stage());
            Press("Custom/Popup_New_1Card_Get", 2);
            Press("Custom/Popup_CardBook_Gradeup");
            // "1:150 1:170 2:50" equips 24, the stronger of two cards that beat 100, and 25 for
            // artist 2. "1:90 1:80 2:50" keeps 5 and adds 25. In the tie "1:150 1:150" the first
            // card, 23, wins. "1:90" keeps 5.
            Assert.Equal(equipped, Equipped());
        }

        [Fact]
        public void AfterAGiftTheRepliesTellOfNewMessagesWhichAreFetchedFirstAndAFullInventoryIsToldBeforeTheRewards()
        {
            // A limit of 4 makes the inventory count as full when the rewards open.
            UserControl.CardInvenMaxCount = 4;
            Done(Manage.addItemMessage(null, "mika", "cards", "", 8, 5));
            // Sending the gift alone does not set the flag; the next reply, from getStageStatus,
            // does.
            Assert.False(Client.isNewMessage);
            Done(Game.getStageStatus(null));
            Assert.True(Client.isNewMessage);
            Give(TYPE.All, Reward(ItemCategory.DIAMOND, 10));
            // With a new message waiting, Open fetches messages before showing anything, so no
            // popup appears at once.
            Assert.Null(Object.FindObjectOfType<Popup>());
            // The full-inventory popup comes before the reward popup.
            Press("Custom/Popup_Inventory_Full");
            // The fetch stored one message and cleared the flag.
            Assert.Equal((1, false), (Storage<long, Message>.Count, Client.isNewMessage));
            Press("Custom/Popup_Reward");
            Assert.True(done);
            Assert.Equal(10, UserControl.Diamond);
            Done(Game.getStageStatus(null));
            Assert.False(Client.isNewMessage);

            done = false;
            Client.isNewMessage = true;
            // Nothing listens on a free port, so the message fetch fails; the reward popup still
            // shows and the callback still runs.
            Client.endpoint = "http://localhost:" + Host.FreePort() + "/api";
            Give(TYPE.All, Reward(ItemCategory.DIAMOND, 10));
            Press("Custom/Popup_Reward");
            Assert.True(done);
        }
    }
}
