/*
 * Exercises UserControl's player session with xUnit. Each test opens a player through Open, drives
 * one area of UserControl: currency totals and spending, headphone recharge, nickname, language,
 * profile image, leaving, prefs or effects. It then checks the control's properties and, where
 * relevant, the server's record read through User() or server.State. Requests that answer through
 * a callback are completed by Result, which pumps frames until the callback fires. Dispose closes
 * the session and resets the scene after every test, so session and scene state do not leak
 * between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.quaretra.project.app.control;
using com.quaretra.project.app.control.based;
using com.quaretra.project.app.control.contents;
using com.quaretra.project.client.command;
using com.quaretra.project.client.model.account;
using com.quaretra.project.client.model.asset;
using com.quaretra.project.client.model.type;
using com.quaretra.project.client.storage;
using Ext.Event;
using UnityEngine;
using Xunit;
using Record = com.quaretra.project.client.model.account.Record;
using SCENE = com.quaretra.project.app.control.SceneControl.SCENE_TYPE;

namespace Tests
{
    /// <summary>UserControl with a player open, its requests answered by the stand-in server as frames go by.</summary>
    public class UserControlTests : SeededUserTests, IDisposable
    {
        /// <summary>
        /// One headphone recharge period in ms, as the assertions count it. For example, a last
        /// charge 700000 ms ago holds two whole terms (600000) with 100000 left over.
        /// </summary>
        private const long Term = 300000;

        /// <summary>
        /// Reads the clock on every access, so two reads can differ; the time assertions therefore
        /// use ranges.
        /// </summary>
        private static long Now { get { return TimeControl.CurrentTimeMs; } }

        /// <summary>
        /// The class lists IDisposable itself, so xUnit calls this method rather than the base one
        /// after each test. It closes the session before the base cleanup runs.
        /// </summary>
        public new void Dispose()
        {
            UserControl.Close();
            // Recharge tests leave scenes that suppress recharging, so the next test must start
            // from None.
            SceneControl.SceneId = SCENE.None;
            base.Dispose();
        }

        /// <summary>Opens the player as user 1001 whose clock was last charged now, unless the player says otherwise.</summary>
        private static void Open(Player player)
        {
            // Zero means unset. The id defaults to 1001, and the last charge defaults to Now so
            // that opening credits no headphones. The nickname is always reset to "mika", which
            // the nickname tests compare against.
            player.objectID = player.objectID == 0 ? 1001 : player.objectID;
            player.nickname = "mika";
            player.lastHeadphoneCharge = player.lastHeadphoneCharge == 0 ? Now : player.lastHeadphoneCharge;
            UserControl.Open(player);
        }

        /// <summary>Makes the call, then pumps frames, running the finished requests' callbacks, until it answers.</summary>
        private static API_RESULT Result(Action<Action<API_RESULT>> call)
        {
            // Nullable because API_RESULT is a value type; null means the callback has not run
            // yet.
            API_RESULT? result = null;
            call(answer => result = answer);
            // Each pumped frame runs updateDispose so that finished requests invoke their
            // callbacks, and the loop stops once one of them sets result.
            Host.Until(() => { Client.NetworkHandler.updateDispose(); return result != null; });
            return result.Value;
        }

        [Fact]
        public void OpenOpensTheSessionAndCloseClearsIt()
        {
            // The notifications are expected in exactly this order at the end of the list.
            var keys = new[] { "profile", "nickname", "league", "emblem", "diamond", "rhythmpoint", "headphone", "remainingtime" };
            var notified = new List<string>();
            foreach (var key in keys)
            {
                BroadcastTunnel<string, object[]>.Add("com.quaretra.account.user." + key, args => notified.Add(key));
            }
            // The card list and inventory are loaded before opening, so the test can show that
            // Close also closes InventoryControl.
            Done(CardInventory.getCardList(null));
            InventoryControl.Open();

            // One unit plus one elapsed Term credits a single unit, giving Headphone 2.
            Open(new Player { headphone = 1, lastHeadphoneCharge = Now - Term });
            Assert.True(UserControl.IsOpened && ProvideControl.IsOpened && MusicRankingControl.IsOpened && TutorialControl.IsOpened && AttendanceSystemControl.IsOpened);
            Assert.Equal(0, Storage<long, Card>.Count);
            Assert.Equal(2, UserControl.Headphone);
            // The remaining-time event fires first, and the last eight events must follow the
            // order of keys.
            Assert.Equal("remainingtime", notified[0]);
            Assert.Equal(keys, notified.Skip(notified.Count - keys.Length));

            Done(Game.getStageStatus(null));
            // The stage status answer fills two records, which Close must empty.
            Assert.Equal(2, Storage<short, Record>.Count);
            UserControl.Close();
            Assert.False(UserControl.IsOpened || ProvideControl.IsOpened || MusicRankingControl.IsOpened || TutorialControl.IsOpened || AttendanceSystemControl.IsOpened || InventoryControl.IsOpened);
            Assert.Equal(0, Storage<short, Record>.Count);
            // After Close the headphone count and remaining time are zero and the profile artist
            // code is -1.
            Assert.Equal((0, 0L, -1), (UserControl.Headphone, UserControl.HeadphoneRemainingTimeMs, (int)UserControl.ProfileArtistCode));
        }

        [Fact]
        public void TotalsArePaidPlusFreeAndDecreasesSpendFreeFirst()
        {
            Open(new Player { diamond = 10, freeDiamond = 5, rhythmPoint = 3, freeRhythmPoint = 4, headphone = 2, freeHeadphone = 1 });
            // Each total is paid plus free: 10+5=15, 3+4=7 and 2+1=3.
            Assert.Equal((15, 7, 3), (UserControl.Diamond, UserControl.RhythmPoint, UserControl.Headphone));
            // Spending 7 uses all 5 free diamonds first and then 2 paid ones, leaving paid at 8.
            Assert.True(UserControl.DecreaseDiamond(7));
            Assert.Equal((0, 8), (UserControl.FreeDiamond, UserControl.PaidDiamond));
            // Spending 4 is covered by the 4 free points alone, so paid stays at 3.
            Assert.True(UserControl.DecreaseRhythmPoint(4));
            Assert.Equal((0, 3), (UserControl.FreeRhythmPoint, UserControl.PaidRhythmPoint));
            // Asking for 5 when only 3 exist returns false and still empties both pools.
            Assert.False(UserControl.DecreaseHeadphone(5));
            Assert.Equal((0, 0), (UserControl.FreeHeadphone, UserControl.PaidHeadphone));
        }

        /// <summary>
        /// Rows are free, paid, amount, expected free, expected paid and covered. For example, 2
        /// free plus 3 paid is 5, short of 9, so the call returns false and both pools end at 0.
        /// </summary>
        [Theory]
        [InlineData(5, 10, 3, 2, 10, true)]
        [InlineData(0, 10, 4, 0, 6, true)]
        [InlineData(2, 3, 9, 0, 0, false)]
        [InlineData(0, 0, 1, 0, 0, false)]
        public void CalcDecreaseTakesFreeThenPaidAndEmptiesBothWhenShort(int free, int paid, int amount, int freeAfter, int paidAfter, bool covered)
        {
            Open(new Player { freeDiamond = free, diamond = paid });
            Assert.Equal(covered, UserControl.DecreaseDiamond(amount));
            Assert.Equal((freeAfter, paidAfter), (UserControl.FreeDiamond, UserControl.PaidDiamond));
        }

        [Theory]
        [InlineData(SCENE.Ingame)]
        [InlineData(SCENE.IngameLoading)]
        [InlineData(SCENE.Entry)]
        [InlineData(SCENE.Title)]
        public void NoRechargeInTheseScenesUntilAnotherSceneUpdates(SCENE scene)
        {
            // The scene is set before Open, so the recharge that opening would do is skipped and
            // the last charge stays put.
            SceneControl.SceneId = scene;
            long last = Now - 2 * Term;
            Open(new Player { lastHeadphoneCharge = last });
            Assert.Equal((0, last), (UserControl.Headphone, UserControl.LastHeadphoneChargeMs));
            SceneControl.SceneId = SCENE.None;
            // Two terms have passed, so two units are credited and the last charge advances by
            // exactly 2*Term rather than jumping to now.
            UserControl.UpdateHeadphone();
            Assert.Equal((2, last + 2 * Term), (UserControl.Headphone, UserControl.LastHeadphoneChargeMs));
        }

        /// <summary>shift: how far the last charge moves on, or -1 for "restarted now".</summary>
        [Theory]
        [InlineData(0, 700000, 2, 600000)]
        [InlineData(3, 600000, 5, -1)]
        [InlineData(4, 900000, 5, -1)]
        [InlineData(4, 200000, 4, 0)]
        [InlineData(5, 900000, 5, 0)]
        public void RechargeCreditsWholeTermsAndRestartsTheClockAtTheCap(int headphone, long past, int after, long shift)
        {
            // Rows are headphone, past, expected count and shift. With 3 units and 600000 ms past,
            // two terms reach the cap of 5, so the clock restarts now. With 4 units, three terms
            // exceed the cap after one, which also restarts the clock. With 5 units nothing is
            // credited and the clock is untouched. With 4 units and 200000 ms past, less than a
            // term has elapsed.
            long last = Now - past, before = Now;
            Open(new Player { headphone = headphone, lastHeadphoneCharge = last });
            // The player starts with no free units, so every credited unit shows up as free.
            Assert.Equal((after, after - headphone), (UserControl.Headphone, UserControl.FreeHeadphone));
            if (shift < 0)
            {
                Assert.InRange(UserControl.LastHeadphoneChargeMs, before, Now);
            }
            else
            {
                Assert.Equal(last + shift, UserControl.LastHeadphoneChargeMs);
            }
            if (past < Term)
            {
                // Less than a term has passed, so the countdown is Term minus past; the lower
                // bound allows one second of slack.
                Assert.InRange(UserControl.HeadphoneRemainingTimeMs, Term - past - 1000, Term - past);
            }
        }

        [Fact]
        public void UseHeadphoneRestartsTheClockAtTheCapAndThrowsWhenNoneIsLeft()
        {
            long last = Now - 10 * Term;
            // The 2 paid and 3 free units already reach the cap of 5, so opening leaves the old
            // clock alone.
            Open(new Player { headphone = 2, freeHeadphone = 3, lastHeadphoneCharge = last });
            long before = Now;
            // The first use drops the count below the cap, which restarts the clock at now.
            UserControl.UseHeadphone(true);
            long restarted = UserControl.LastHeadphoneChargeMs;
            Assert.InRange(restarted, before, Now);
            UserControl.UseHeadphone(true);
            // The second use, made below the cap, leaves the clock alone. Both uses came from free
            // units, taking them from 3 to 1.
            Assert.Equal((3, 1, restarted), (UserControl.Headphone, UserControl.FreeHeadphone, UserControl.LastHeadphoneChargeMs));
            UserControl.DecreaseHeadphone(3);
            // With nothing left, UseHeadphone throws instead of returning false.
            Assert.Throws<Exception>(() => UserControl.UseHeadphone(false));
        }

        [Fact]
        public void ChangeNicknameUsesAVoucherFirstThenFiftyDiamonds()
        {
            Open(new Player { nicknameChanger = 1, diamond = 60 });
            Assert.Equal(API_RESULT.Ok, Result(done => UserControl.ChangeNickname("yui", done)));
            // The voucher is consumed first, so the 60 diamonds are untouched.
            Assert.Equal(("yui", 0, 60), (UserControl.Nickname, UserControl.NicknameChanger, UserControl.Diamond));
            Assert.Equal(API_RESULT.Ok, Result(done => UserControl.ChangeNickname("yuki", done)));
            // Without a voucher the change costs 50 diamonds: 60 becomes 10.
            Assert.Equal(("yuki", 10), (UserControl.Nickname, UserControl.Diamond));
            Assert.Equal("yuki", (string)User()["Nickname"]);
        }

        [Theory]
        [InlineData("yui", "token-1001", API_RESULT.Ok)]
        [InlineData("ren", "token-1001", API_RESULT.Duplicated)]
        [InlineData("a b", "token-1001", API_RESULT.BadNickname)]
        [InlineData("yui", "wrong", API_RESULT.Except)]
        public void NicknameCallsMapTheServersCodesAndOnlyChangeOnOk(string nickname, string token, API_RESULT expected)
        {
            // Rows: a wrong token gives Except, "ren" belongs to user 1002 and gives Duplicated,
            // and "a b" gives BadNickname.
            Client.accessToken = token;
            Open(new Player { diamond = 50 });
            Assert.Equal(expected, Result(done => UserControl.ValidNickname(nickname, done)));
            // A validity check alone never renames the server record.
            Assert.Equal("mika", (string)User()["Nickname"]);
            Assert.Equal(expected, Result(done => UserControl.ChangeNickname(nickname, done)));
            bool ok = expected == API_RESULT.Ok;
            // Only an Ok answer renames the player and spends all 50 diamonds.
            Assert.Equal((ok ? nickname : "mika", ok ? 0 : 50), (UserControl.Nickname, UserControl.Diamond));
        }

        [Fact]
        public void LanguageAndProfileImageChangeOnlyAfterTheServersOk()
        {
            Open(new Player { language = Language.Japanese });
            // The assertion runs right after the call returns and before the answer arrives,
            // showing that the language does not change early.
            Assert.Equal(API_RESULT.Ok, Result(done => { UserControl.ChangeLanguage(2, done); Assert.Equal(Language.Japanese, UserControl.Language); }));
            var artist = new ArtistControl.Data(new ArtistData { code = 7 });
            Assert.Equal(API_RESULT.Ok, Result(done => { UserControl.ChangeProfileImage(artist, done); Assert.Equal(-1, UserControl.ProfileArtistCode); }));
            // Once answered, the locale follows the new language as well.
            Assert.Equal((2, 2, 7), ((int)UserControl.Language, (int)LocaleControl.LanguageCode, (int)UserControl.ProfileArtistCode));
            Assert.Equal((2, 7), ((int)User()["Language"], (int)User()["ProfileImage"]));

            // With a bad token, both calls return Except and the earlier values stay.
            Client.accessToken = "wrong";
            Assert.Equal(API_RESULT.Except, Result(done => UserControl.ChangeLanguage(1, done)));
            Assert.Equal(API_RESULT.Except, Result(done => UserControl.ChangeProfileImage(new ArtistControl.Data(new ArtistData { code = 9 }), done)));
            Assert.Equal((2, 7), ((int)UserControl.Language, (int)UserControl.ProfileArtistCode));
        }

        [Fact]
        public void GetUserInfoFindsByNicknameOrGivesUserNotFound()
        {
            User found = null;
            // The user callback forwards its result to done so Result can wait on it.
            Assert.Equal(API_RESULT.Ok, Result(done => UserControl.GetUserInfo("ren", (result, user) => { found = user; done(result); })));
            Assert.Equal((1002L, "ren"), (found.objectID, found.nickname));
            Assert.Equal(API_RESULT.UserNotFound, Result(done => UserControl.GetUserInfo("nobody", (result, user) => { found = user; done(result); })));
            // A miss passes a null user along with UserNotFound.
            Assert.Null(found);
        }

        [Fact]
        public void LeaveWithThePasswordClosesAndClearsTheSavedAccount()
        {
            LoginControl.Auth = "auth-1001";
            LoginControl.AccountCode = "AC-1001";
            Open(new Player());
            // A wrong password answers AuthFailed and keeps the session open.
            Assert.Equal(API_RESULT.AuthFailed, Result(done => UserControl.Leave(true, "pass1002", done)));
            Assert.True(UserControl.IsOpened);
            Assert.Equal(API_RESULT.Ok, Result(done => UserControl.Leave(true, "pass1001", done)));
            Assert.False(UserControl.IsOpened);
            // The concatenation is empty only when both saved values are empty or null.
            Assert.Equal("", LoginControl.Auth + LoginControl.AccountCode);
            Assert.DoesNotContain(server.State["Users"], user => (long)user["UserObjectID"] == 1001);
        }

        [Fact]
        public void CallsWithoutAPlayerGiveNotLoginWithoutARequest()
        {
            var results = new List<API_RESULT>();
            // No player is open, so each call answers NotLogin at once, before any frame is
            // pumped.
            UserControl.ValidNickname("yui", results.Add);
            UserControl.ChangeNickname("yui", results.Add);
            UserControl.ChangeLanguage(2, results.Add);
            UserControl.ChangeProfileImage(null, results.Add);
            Assert.Equal(Enumerable.Repeat(API_RESULT.NotLogin, 4), results);
            Host.Frames(2);
            // Two frames pass without any request reaching the server.
            Assert.Empty(server.Log);
        }

        [Fact]
        public void PrefsKeepValuesPerPlayerAndDoNothingWithoutOne()
        {
            // Without a player this write is dropped, so after Open the default 7 comes back.
            UserControl.Prefs.SetInt("volume", 3);
            Open(new Player());
            Assert.Equal(7, UserControl.Prefs.GetInt("volume", 7));
            UserControl.Prefs.SetInt("volume", 5, true);
            // Writing with true persists under the player's id prefix, here "1001_volume".
            Assert.Equal((5, 5), (UserControl.Prefs.GetInt("volume"), PlayerPrefs.GetInt("1001_volume")));
            Open(new Player { objectID = 1002 });
            // Values are kept per player, so user 1002 sees no key.
            Assert.False(UserControl.Prefs.HasKey("volume"));
            UserControl.Close();
            // After Close, reads fall back to the default.
            Assert.Equal(7, UserControl.Prefs.GetInt("volume", 7));
        }

        [Fact]
        public void UpdateMyEffectsCallsBackOkOnALaterFrame()
        {
            UserControl.UPDATE_MY_EFFECT_RESULT? result = null;
            int frame = Time.frameCount, answered = 0;
            // The answer time is recorded so the test can prove the callback did not run in the
            // calling frame.
            UserControl.UpdateMyEffects((answer, list) => { result = answer; answered = Time.frameCount; });
            // The callback has not run yet, so no beginner products are listed.
            Assert.Empty(UserControl.AvaliableBeginnerProducts);
            Assert.Null(result);
            Host.Until(() => result != null);
            Assert.Equal(UserControl.UPDATE_MY_EFFECT_RESULT.Ok, result);
            Assert.True(answered > frame);
        }
    }
}
