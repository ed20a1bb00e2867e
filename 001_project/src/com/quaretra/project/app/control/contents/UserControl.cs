/*
 * Holds the signed-in player as static state and exposes that player's profile, currencies and
 * ticket counts through properties that return empty defaults while no player is set. Open
 * installs the player, opens the account-tagged storages and sibling controls, credits any free
 * headphone tickets earned, then broadcasts the account topics. Close clears the player first and
 * then tears those pieces down. Each setter writes the player field and then notifies a topic on
 * BroadcastTunnel. The server calls change local state only from their success callbacks, spending
 * always takes free balance before paid, and the nested Prefs class scopes PlayerPrefs keys by the
 * player's object ID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using Ext;
using Ext.Event;
using Ext.Async;

using com.quaretra.project.app.control.based;
using com.quaretra.project.client;
using com.quaretra.project.client.command;
using com.quaretra.project.client.model;
using com.quaretra.project.client.model.account;
using com.quaretra.project.client.model.type;
using com.quaretra.project.client.storage;

namespace com.quaretra.project.app.control.contents
{
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    public class UserControl
    {
        private const string CLASSNAME = "UserControl";
        /// <summary>
        /// Recharge period for one free headphone ticket: 300 * 1000 = 300,000 ms. UpdateHeadphone
        /// adds this to the last charge time to find when the next ticket is due.
        /// </summary>
        public static long HeadphoneChargeTermMs = 300 * 1000;
        /// <summary>
        /// These limits are public static and not const, so other code can change them at runtime;
        /// neither this one nor MaxCardInvenExpandCount is read anywhere in this class.
        /// </summary>
        public static int InitMaxCardInvenCount = 200;
        public static int MaxCardInvenExpandCount = 300;
        /// <summary>
        /// Free recharge cap. UpdateHeadphone credits nothing while the combined free plus paid
        /// total is at or above this. UseHeadphone restarts the charge clock when a use starts from
        /// exactly this total.
        /// </summary>
        public static int MaxRechagableHeadphone = 5;
        /// <summary>
        /// Diamonds deducted by ChangeNickname when no free nickname change is left.
        /// </summary>
        public static int NicknameChangeDiamondCost = 50;
        /// <summary>
        /// Public and mutable like the limits above; this class never reads it, so nothing here
        /// clamps Headphone to it.
        /// </summary>
        public static int MaxHeadphone = 9999;

        ////////////////////////////////////////////////////////////////////////////////////////////////////
        public static bool IsOpened { get { return (null != Me); } }
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        public static void Open(Player player)
        {
            // Closing first makes Open act as a re-login: an earlier player's sub-controls and
            // account storages are torn down before the new player is installed.
            Close();
            Me = player;
            // Each storage is keyed by its delegate's field: records by musicID, and cards and
            // messages by objectID. All three are opened with the "Account" tag that Close later
            // passes to DisposeMap.DisposeAllByTag.
            Storage<short, Record>.Open(null, delegate(Record v) { return v.musicID; }, "Account");
            Storage<long, Card>.Open(null, delegate(Card v) { return v.objectID; }, "Account");
            Storage<long, Message>.Open(null, delegate(Message v) { return v.objectID; }, "Account");
            // These controls open only after Me is set, so the player is already in place when
            // they start.
            ProvideControl.Open();
            MusicRankingControl.Open();
            TutorialControl.Open();
            AttendanceSystemControl.Open();
            // Runs after Me is set because UpdateHeadphone returns at once while closed. It
            // credits any free tickets earned since the stored last charge time and sets the
            // countdown.
            UpdateHeadphone();

            // Every topic is announced with a null payload, so a listener learns only that
            // something changed and must read the current value back through the matching
            // UserControl property.
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.profile", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.nickname", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.league", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.emblem", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.diamond", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.rhythmpoint", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.headphone", null);
            BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.remainingtime", null);
        }
        /// <summary>
        /// Has no effect when no player is set, so calling it twice, or before any Open, changes
        /// nothing.
        /// </summary>
        public static void Close()
        {
            if (IsOpened)
            {
                // Me is cleared before the sub-controls close, so from here on IsOpened is false
                // and every getter in this class returns its closed default.
                Me = null;
                TutorialControl.Close();
                MusicRankingControl.Close();
                InventoryControl.Close();
                ProvideControl.Close();
                AttendanceSystemControl.Close();
                // Disposes whatever is registered under the "Account" tag, the same tag the three
                // storages were opened with in Open.
                DisposeMap.DisposeAllByTag("Account");
                // Restores the backing field's initial -1, so a later session does not see this
                // player's countdown before UpdateHeadphone writes a new one.
                HeadphoneRemainingTimeMs_ = -1;
                // Null here, unlike the empty set UpdateMyEffects creates, so readers have to
                // handle both states.
                AvaliableBeginnerProducts = null;
            }
        }
        public static Player Me { get; private set; }
        /// <summary>
        /// -1 stands for no player. Prefs.ConvertKey embeds this value in keys, but every Prefs
        /// method checks IsOpened first.
        /// </summary>
        public static long ObjectID { get { return IsOpened ? (Me.objectID) : (-1); } }
        /// <summary>
        /// DateNone while closed; otherwise the stored millisecond timestamp converted through
        /// MsToDateTime.
        /// </summary>
        public static System.DateTime LastLoginTime { get { return IsOpened ? (Me.lastLogin.MsToDateTime()) : (SystemExtension.DateNone); } }

        ////////////////////////////////////////////////////////////////////////////////////////////////////
        #region [USER NICKNAME]
        public static string Nickname
        {
            // Returns string.Empty while closed.
            get { return (IsOpened) ? (Me.nickname) : (string.Empty); }
            // The setter only changes the local copy and notifies; it sends nothing to the server,
            // and ChangeNickname calls it only after the server accepts the change.
            set
            {
                if (IsOpened)
                {
                    Me.nickname = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.nickname", null);
                }
            }
        }
        /// <summary>
        /// Free nickname changes left; ChangeNickname spends one of these before charging diamonds.
        /// Its topic ends in ".changer", separate from the nickname topic.
        /// </summary>
        public static int NicknameChanger
        {
            get { return (IsOpened) ? (Me.nicknameChanger) : (0); }
            set
            {
                if (IsOpened)
                {
                    Me.nicknameChanger = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.nickname.changer", null);
                }
            }
        }
        /// <summary>
        /// Asks the server whether a nickname may be used, without changing it. The callback gets
        /// Ok, Duplicated, BadNickname, Except for any other code, or NotLogin when no player is
        /// set, in which case no request is sent. A null callback is allowed because every call
        /// site checks it.
        /// </summary>
        public static void ValidNickname(string nickname, Action<API_RESULT> callback)
        {
            if (IsOpened)
            {
                Account.isValidNickname(delegate(Client.NetworkHandler handle)
                {
                    if (handle.isSucceed)
                    {
                        if (null != callback) callback(API_RESULT.Ok);
                    }
                    else
                    {
                        // The integer result code is cast to the account code enum; a code with no
                        // matching case falls to default and reports Except.
                        switch ((Client.RESULT_CODES.ACCOUNT)handle.code)
                        {
                            case Client.RESULT_CODES.ACCOUNT.DUPLICATED_NICKNAME: // -5000
                                if (null != callback) callback(API_RESULT.Duplicated);
                                break;
                            case Client.RESULT_CODES.ACCOUNT.BAD_NICKNAME: //-5001:	// 닉네임이 규칙에 맞지 않을경우
                                if (null != callback) callback(API_RESULT.BadNickname);
                                break;
                            default:
                                if (null != callback) callback(API_RESULT.Except);
                                break;
                        }
                    }
                }, nickname);
            }
            else if (null != callback)
            {
                callback(API_RESULT.NotLogin);
            }
        }
        /// <summary>
        /// Requests a nickname change and, only on success, applies it locally and pays for it.
        /// Failure codes map to the same results as ValidNickname, and nothing local changes on
        /// failure.
        /// </summary>
        public static void ChangeNickname(string nickname, Action<API_RESULT> callback)
        {
            if (IsOpened)
            {
                Account.changeNickname(delegate(Client.NetworkHandler handle)
                {
                    if (handle.isSucceed)
                    {
                        // Going through the Nickname setter also broadcasts the nickname topic.
                        Nickname = nickname;
                        // A free change is used first. For example, NicknameChanger 2 becomes 1
                        // and no diamonds are touched.
                        if (0 < NicknameChanger)
                        {
                            --NicknameChanger;
                        }
                        else
                        {
                            
                            // With no free change left, NicknameChangeDiamondCost (50) diamonds
                            // come off the local balance through DecreaseDiamond, free diamonds
                            // first, and the same amount is sent to analytics as a diamond spend.
                            int diamond = NicknameChangeDiamondCost;
                            DecreaseDiamond(diamond);
                            TapjoyControl.TrackEvent("01_economy", 
                                "05_useDiamond", "normal", null, 
								"quantity", diamond, 
								"buyNicknameChanger", diamond, null, 0);                            
                        }

                        // Logged for every successful change, whether it was paid with a free
                        // change or with diamonds.
                        TapjoyControl.TrackEvent("02_information", 
						"changeNickname", null, null, "quantity", 1, null, 0, null, 0);
                        
                        if (null != callback) callback(API_RESULT.Ok);
                    }
                    else
                    {
                        switch ((Client.RESULT_CODES.ACCOUNT)handle.code)
                        {
                            case Client.RESULT_CODES.ACCOUNT.DUPLICATED_NICKNAME: // -5000
                                if (null != callback) callback(API_RESULT.Duplicated);
                                break;
                            case Client.RESULT_CODES.ACCOUNT.BAD_NICKNAME: //-5001:	// 닉네임이 규칙에 맞지 않을경우
                                if (null != callback) callback(API_RESULT.BadNickname);
                                break;
                            default:
                                if (null != callback) callback(API_RESULT.Except);
                                break;
                        }
                    }
                }, nickname);
            }
            else if (null != callback)
            {
                callback(API_RESULT.NotLogin);
            }
        }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        #region [EFFECT]
        public static HashSet<short> AvaliableBeginnerProducts { get; private set; }
        /// <summary>
        /// Resets AvaliableBeginnerProducts to an empty set right away, then queues
        /// OnUpdateMyEffects on CoroutineTaskManager, so the callback arrives later and not during
        /// this call. The signal is built from a predicate that is true while the store is closed.
        /// </summary>
        public static void UpdateMyEffects(Action<UPDATE_MY_EFFECT_RESULT, List<ProvideControl.Data>> callback)
        {
            AvaliableBeginnerProducts = new HashSet<short>();
            CoroutineTaskManager.AddTask(OnUpdateMyEffects(new CancellableSignal(
                delegate()
                {
                    return !StoreControl.IsOpened;
                }, null, 1), callback));
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////
        private static IEnumerator OnUpdateMyEffects(CancellableSignal signal, Action<UPDATE_MY_EFFECT_RESULT, List<ProvideControl.Data>> callback)
        {
            // The list is never filled in this body, so the callback receives Ok together with a
            // null list. The signal argument is not read here.
            List<ProvideControl.Data> provideList = null;

            // Yields once to the task manager before reporting, which keeps the callback out of
            // the UpdateMyEffects call stack.
            yield return null;
            
            if (null != callback) callback(UPDATE_MY_EFFECT_RESULT.Ok, provideList);
        }
        /// <summary>
        /// Results for UpdateMyEffects; OnUpdateMyEffects only ever reports Ok.
        /// </summary>
        public enum UPDATE_MY_EFFECT_RESULT
        {
            Ok,
            Except,
        }
    #endregion
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        #region [CHANNEL]
        public static Channel? Channel { get { return IsOpened ? (Me.channel) : (default(Channel?)); } }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        #region [LANGUAGE]
        public static Language? Language
        {
            // Null while closed.
            get { return IsOpened ? (Me.language) : (default(Language?)); }
            // Setting null falls back to VersionControl.BuildLanguage. The locale code is applied
            // even with no player open, but the player's field and the broadcast change only when
            // open. Example: setting null while closed just switches LocaleControl to the build
            // language.
            set
            {
                var verLang = VersionControl.BuildLanguage;
                if (value.HasValue) verLang = value.Value;
                
                LocaleControl.LanguageCode = (short)verLang;
                if (IsOpened)
                {
                    Me.language = verLang;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.language", null);
                }
            }
        }
        /// <summary>
        /// Sends the short language code to the server. On success, the cast value goes through the
        /// Language setter, which updates LocaleControl, the player and the broadcast. Any failure
        /// reports Except and leaves the local language as it was.
        /// </summary>
        public static void ChangeLanguage(short language, Action<API_RESULT> callback)
        {
            if (IsOpened)
            {
                Account.changeLanguage(delegate(Client.NetworkHandler handle)
                {
                    if (handle.isSucceed)
                    {
                        Language = (Language)language;
                        if (null != callback) callback(API_RESULT.Ok);
                    }
                    else
                    {
                        if (null != callback) callback(API_RESULT.Except);
                    }
                }, language);
            }
            else if (null != callback)
            {
                callback(API_RESULT.NotLogin);
            }
        }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        #region [PROFILE]
        public static short ProfileArtistCode
        {
            get
            {
                // -1 means no profile image: either no player is set or the player's image code
                // has no value.
                return (IsOpened) ? (Me.profileImage.HasValue ? Me.profileImage.Value : (short)-1) : (short)-1;
            }
            set
            {
                if (IsOpened)
                {
                    Me.profileImage = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.profile", null);
                }
            }
        }
        /// <summary>
        /// The server receives artist.Code. On success, the same code becomes ProfileArtistCode,
        /// which broadcasts the profile topic, and two analytics events are sent. A null artist
        /// throws at artist.Code before any request is made.
        /// </summary>
        public static void ChangeProfileImage(ArtistControl.Data artist, Action<API_RESULT> callback)
        {
            if (IsOpened)
            {
                Account.changeProfileImage(delegate(Client.NetworkHandler handle)
                {
                    if (handle.isSucceed)
                    {
                        ProfileArtistCode = artist.Code;
                        
                        TapjoyControl.TrackEvent("02_information", 
						"accountInfomation", null, null, "changeProfileImage", 1, null, 0, null, 0);
                        TapjoyControl.TrackEvent("02_information", 
						"profileImgae", artist.AnalyticsData, null, 
						"quantity", 1, null, 0, null, 0);
                        
                        if (null != callback) callback(API_RESULT.Ok);
                    }
                    else
                    {
                        if (null != callback) callback(API_RESULT.Except);
                    }
                }, artist.Code);
            }
            else if (null != callback)
            {
                callback(API_RESULT.NotLogin);
            }
        }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        #region [TUTORIAL]
        public static TutorialStep TutorialStepValue
        {
            get
            {
                // NONE while closed.
                return (IsOpened) ? (Me.tutorialStep) : (TutorialStep.NONE);
            }
            set
            {
                if (IsOpened)
                {
                    Me.tutorialStep = value;
                    // Tutorial step changes go out on their own topic, which Open does not
                    // broadcast.
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.tutorialstep", null);
                }
            }
        }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        #region[HEADPHONE]
        public static long LastHeadphoneChargeMs
        {
            // Millisecond timestamp of the last free ticket charge, 0 while closed.
            // UpdateHeadphone reads it to schedule the next ticket, and UseHeadphone resets it.
            get
            {
                return (IsOpened) ? (Me.lastHeadphoneCharge) : (0);
            }
            // Unlike the other setters this one broadcasts nothing; listeners see charge timing
            // through HeadphoneRemainingTimeMs instead.
            set
            {
                if (IsOpened)
                {
                    Me.lastHeadphoneCharge = value;
                }
            }
        }
        /// <summary>
        /// Bought headphone tickets. PaidHeadphone and FreeHeadphone both notify the same headphone
        /// topic.
        /// </summary>
        public static int PaidHeadphone
        {
            get
            {
                return (IsOpened) ? (Me.headphone) : (0);
            }
            set
            {
                if (IsOpened)
                {
                    Me.headphone = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.headphone", null);
                }
            }
        }
        public static int FreeHeadphone
        {
            get
            {
                return (IsOpened) ? (Me.freeHeadphone) : (0);
            }
            set
            {
                if (IsOpened)
                {
                    Me.freeHeadphone = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.headphone", null);
                }
            }
        }
        /// <summary>
        /// Spendable total is paid plus free, and UpdateHeadphone compares this sum, not the free
        /// count alone, with MaxRechagableHeadphone.
        /// </summary>
        public static int Headphone
        {
            get
            {
                return (IsOpened) ? (Me.headphone + Me.freeHeadphone) : 0;
            }
        }
        /// <summary>
        /// Spends the given number of tickets, free before paid, via CalcDecrease. The new counts
        /// are written back even when the total is short: with 1 free, 2 paid and amount 4, both
        /// drop to 0 and it returns false. Each setter broadcasts, so listeners get the headphone
        /// topic twice per call.
        /// </summary>
        public static bool DecreaseHeadphone(int amount)
        {
            int remain = 0, remainFree = 0, remainPaid = 0;
            remainFree = FreeHeadphone;
            remainPaid = PaidHeadphone;
            remain = amount;
            CalcDecrease(ref remain, ref remainFree, ref remainPaid);
            FreeHeadphone = remainFree;
            PaidHeadphone = remainPaid;
            // True only when the whole amount was covered.
            return (0 == remain);
        }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        #region[RHYTHMPOINT]
        public static int PaidRhythmPoint
        {
            get
            {
                return (IsOpened) ? (Me.rhythmPoint) : (0);
            }
            set
            {
                if (IsOpened)
                {
                    Me.rhythmPoint = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.rhythmpoint", null);
                }
            }
        }
        public static int FreeRhythmPoint
        {
            get
            {
                return (IsOpened) ? (Me.freeRhythmPoint) : (0);
            }
            set
            {
                if (IsOpened)
                {
                    Me.freeRhythmPoint = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.rhythmpoint", null);
                }
            }
        }
        /// <summary>
        /// Same free-plus-paid pattern as headphones: DecreaseRhythmPoint spends the free points
        /// first.
        /// </summary>
        public static int RhythmPoint
        {
            get
            {
                return (IsOpened) ? (Me.rhythmPoint + Me.freeRhythmPoint) : 0;
            }
        }
        /// <summary>
        /// Works like DecreaseHeadphone on the rhythm point pair. Free points go first, both counts
        /// are written back even when short, and true means the full amount was paid.
        /// </summary>
        public static bool DecreaseRhythmPoint(int amount)
        {
            int remain = 0, remainFree = 0, remainPaid = 0;
            remainFree = FreeRhythmPoint;
            remainPaid = PaidRhythmPoint;
            remain = amount;
            CalcDecrease(ref remain, ref remainFree, ref remainPaid);
            FreeRhythmPoint = remainFree;
            PaidRhythmPoint = remainPaid;
            return (0 == remain);
        }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        #region[DIAMOND]
        public static int PaidDiamond
        {
            get
            {
                return (IsOpened) ? (Me.diamond) : (0);
            }
            set
            {
                if (IsOpened)
                {
                    Me.diamond = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.diamond", null);
                }
            }
        }
        public static int FreeDiamond
        {
            get
            {
                return (IsOpened) ? (Me.freeDiamond) : (0);
            }
            set
            {
                if (IsOpened)
                {
                    Me.freeDiamond = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.diamond", null);
                }
            }
        }
        /// <summary>
        /// Total diamonds, paid plus free; DecreaseDiamond spends the free part first, which
        /// ChangeNickname relies on.
        /// </summary>
        public static int Diamond
        {
            get
            {
                return (IsOpened) ? (Me.diamond + Me.freeDiamond) : 0;
            }
        }
        /// <summary>
        /// Example: 30 free and 40 paid with amount 50 leave 0 free and 20 paid and return true.
        /// With amount 80, both end at 0 and it returns false, but the 70 diamonds are still
        /// removed.
        /// </summary>
        public static bool DecreaseDiamond(int amount)
        {
            int remain = 0, remainFree = 0, remainPaid = 0;
            remainFree = FreeDiamond;
            remainPaid = PaidDiamond;
            remain = amount;
            CalcDecrease(ref remain, ref remainFree, ref remainPaid);
            FreeDiamond = remainFree;
            PaidDiamond = remainPaid;
            return (0 == remain);
        }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        #region[TOOL METHODS]
        private static void CalcDecrease(ref int amount, ref int free, ref int paid)
        {
            // Takes from free first, then from paid, updating all three refs in place; amount ends
            // as the part neither balance could cover. A balance of zero or less is skipped and
            // left as it is. Example: amount 7, free 5, paid 10 gives free 0 and amount 2, then
            // paid 8 and amount 0.
            if (0 < free)
            {
                if (free >= amount)
                {
                    free -= amount;
                    amount = 0;
                }
                else
                {
                    amount -= free;
                    free = 0;
                }
            }
            // Runs even after free covered everything. Amount is then 0, so paid passes the >=
            // test and loses nothing.
            if (0 < paid)
            {
                if (paid >= amount)
                {
                    paid -= amount;
                    amount = 0;
                }
                else
                {
                    amount -= paid;
                    paid = 0;
                }
            }
        }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        #region [CARD INVENTORY]
        public static int CardInvenExpandCount
        {
            // Number of card inventory expansions; 0 while closed.
            get { return (IsOpened) ? (Me.cardInvenExpandCount) : (0); }
            set
            {
                if (IsOpened)
                {
                    Me.cardInvenExpandCount = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.cardinven.expand", null);
                }
            }
        }
        /// <summary>
        /// The capacity setter notifies "com.quaretra.inventory.card.count" rather than an account
        /// user topic.
        /// </summary>
        public static int CardInvenMaxCount
        {
            get { return (IsOpened) ? (Me.maxCardInvenCount) : (0); }
            set
            {
                if (IsOpened)
                {
                    Me.maxCardInvenCount = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.inventory.card.count", null);
                }
            }
        }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        #region [HEADPHONE REMAINING TIME]
        private static long HeadphoneRemainingTimeMs_ = -1;
        /// <summary>
        /// Countdown in ms to the next free ticket, as last written by UpdateHeadphone. It can be
        /// negative or zero once a charge was due, and it can still be -1 after Open if
        /// UpdateHeadphone returned early. The getter returns 0 while closed.
        /// </summary>
        public static long HeadphoneRemainingTimeMs
        {
            get { return (IsOpened) ? (HeadphoneRemainingTimeMs_) : (0); }
            set
            {
                if (IsOpened)
                {
                    HeadphoneRemainingTimeMs_ = value;
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.account.user.remainingtime", null);
                }
            }
        }
        /// <summary>
        /// Converts the raw backing field, so a -1 or negative countdown goes through MsToDateTime
        /// as it is; DateNone while closed.
        /// </summary>
        public static System.DateTime HeadphoneRemainingTime { get { return (IsOpened) ? (HeadphoneRemainingTimeMs_.MsToDateTime()) : (SystemExtension.DateNone); } }
        #endregion
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        public static void UpdateHeadphone()
        {
            // Nothing is credited while no player is set or during the in-game, in-game loading,
            // entry and title scenes. The last charge time is left as it was, so those terms are
            // credited on a later call.
            if (!IsOpened) return;
            if (SceneControl.SceneId == SceneControl.SCENE_TYPE.Ingame
                || SceneControl.SceneId == SceneControl.SCENE_TYPE.IngameLoading
                || SceneControl.SceneId == SceneControl.SCENE_TYPE.Entry
                || SceneControl.SceneId == SceneControl.SCENE_TYPE.Title
                )
                return;
            // At or above the recharge cap nothing changes, including the countdown and the last
            // charge time.
            if (Headphone < MaxRechagableHeadphone)
            {
                var now = TimeControl.CurrentTimeMs;
                var nextChargeMs = LastHeadphoneChargeMs + HeadphoneChargeTermMs;
                // Written before any charge is credited, so after a charge it still holds this
                // zero or negative value until the next call.
                HeadphoneRemainingTimeMs = nextChargeMs - now;
                if (nextChargeMs <= now)
                {
                    // This always equals HeadphoneChargeTermMs, since nextChargeMs was built by
                    // adding it to the same last charge time.
                    var term = nextChargeMs - LastHeadphoneChargeMs; // 충전주기ms
                    var past = now - LastHeadphoneChargeMs; // 흘러간시간ms
                    // Whole terms elapsed, with integer division, up to what reaches
                    // MaxRechagableHeadphone. Example: term 300,000 and past 700,000 give count 2,
                    // leaving 100,000 ms toward the next charge.
                    var count = Math.Min((int)(past / term), MaxRechagableHeadphone - Headphone);
                    // Total after crediting, used only to choose how the last charge time moves.
                    var headphone = Headphone + count;
                    // All elapsed terms are credited as free tickets at once, so a long absence
                    // fills the tickets up to the recharge cap.
                    FreeHeadphone += count;
                    // Below the cap, the unused part of the current term is kept. Example: last
                    // 1,000,000 and now 1,700,000 give past 700,000 and a remainder of 100,000, so
                    // the new last charge time is 1,600,000 and the next ticket comes 200,000 ms
                    // later.
                    if (headphone < MaxRechagableHeadphone)
                    {
                        LastHeadphoneChargeMs = now - (past % term);
                    }
                    else
                    {
                        // At the cap, the clock restarts from now and the remainder is dropped.
                        LastHeadphoneChargeMs = now;
                    }
                }
            }
        }
        /// <summary>
        /// Spends one ticket, free first. Throws when the total is zero or less, so callers have to
        /// check Headphone first.
        /// </summary>
        public static void UseHeadphone(bool isSingle)
        {
            if (Headphone <= 0) throw new Exception(string.Format("BAD LOGIC: UserControl.UseMyTicket = {0}", Headphone));
            // At exactly the cap, UpdateHeadphone has not been advancing the charge time, so it
            // restarts here and a full 300,000 ms term begins from this use. Above the cap it is
            // left as it was.
            if (Headphone == MaxRechagableHeadphone) // 전량 사용
            {
                LastHeadphoneChargeMs = TimeControl.CurrentTimeMs;
            }
            // The bool result is not needed here because the check above guarantees at least one
            // ticket.
            DecreaseHeadphone(1);
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////////
        public static void GetUserInfo(string name, Action<API_RESULT, User> callback)
        {
            // Looks up another user by nickname and does not check IsOpened. The user from the
            // handler is passed on failure too, and an unknown nickname reports UserNotFound.
            Account.getUserDataWithNickname(delegate(Client.NetworkHandler handle,  User user )
            {
                if (handle.isSucceed)
                {
                    if (null != callback) callback(API_RESULT.Ok, user);
                }
                else
                {
                    switch ((Client.RESULT_CODES.ACCOUNT)handle.code)
                    {
                        case Client.RESULT_CODES.ACCOUNT.NOTFOUND_USER:	//= -5002,	// <지정된 닉네임을 가진 유저가 없음
                            if (null != callback) callback(API_RESULT.UserNotFound, user);
                            break;
                        default:
                            if (null != callback) callback(API_RESULT.Except, user);
                            break;
                    }
                }
            }, name);
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        public static void Leave(bool isRegular, string password, Action<API_RESULT> callback)
        {
            // Deletes the account on the server, sending the stored auth and account code with the
            // password. Only on success are the session closed and the saved account cleared; a
            // wrong auth string reports AuthFailed and leaves everything in place.
            Account.leave(delegate(Client.NetworkHandler handle)
            {
                if (handle.isSucceed)
                {
                    // Close runs before ClearAccount, so the player's controls and storages are
                    // already gone when the login data is wiped.
                    Close();
                    LoginControl.ClearAccount();
                    
                    TapjoyControl.TrackEvent("02_information", 
                    "accountInfomation", null, null, "deleteAccount", 1, null, 0, null, 0);

                    if (null != callback) callback(API_RESULT.Ok);
                }
                else
                {
                    switch ((Client.RESULT_CODES.ACCOUNT)handle.code)
                    {
                        case Client.RESULT_CODES.ACCOUNT.WRONG_AUTH_STRING: // -3002
                            if (null != callback) callback(API_RESULT.AuthFailed);
                            break;
                        default:
                            if (null != callback) callback(API_RESULT.Except);
                            break;
                    }
                }
            }, LoginControl.Auth, LoginControl.AccountCode, password);
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////////
        public static class Prefs
        {
            /////////////////////////////////////////////////////
            private static StringBuilder sb = null;
            /// <summary>
            /// Builds the per-player key as object ID, underscore, key; for example, ID 42 and key
            /// "bgm" give "42_bgm", so players on one device do not share values. The single
            /// StringBuilder is created on first use and reused with its length reset to 0.
            /// </summary>
            private static string ConvertKey(string key)
            {
                if (null == sb)
                {
                    sb = new StringBuilder(256);
                }
                sb.Length = 0;
                return sb.Append(UserControl.ObjectID).Append('_').Append(key).ToString();
            }
            /// <summary>
            /// Does nothing while closed. Without forceSave, the value waits in PlayerPrefs until
            /// Unity writes it, for example on application quit.
            /// </summary>
            public static void SetString(string key, string value, bool forceSave = false)
            {
                if (IsOpened)
                {
                    var newKey = ConvertKey(key);
                    PlayerPrefs.SetString(newKey, value);
                    if (forceSave) PlayerPrefs.Save();
                }
            }
            /// <summary>
            /// Returns defaultValue while closed or when the scoped key is missing.
            /// </summary>
            public static string GetString(string key, string defaultValue = null)
            {
                if (IsOpened)
                {
                    var newKey = ConvertKey(key);
                    return PlayerPrefs.GetString(newKey, defaultValue);
                }
                else
                {
                    return defaultValue;
                }
            }
            /// <summary>
            /// Same scoping and save rules as SetString.
            /// </summary>
            public static void SetInt(string key, int value, bool forceSave = false)
            {
                if (IsOpened)
                {
                    var newKey = ConvertKey(key);
                    PlayerPrefs.SetInt(newKey, value);
                    if (forceSave) PlayerPrefs.Save();
                }
            }
            /// <summary>
            /// While closed, returns defaultValue (0 unless given) without reading PlayerPrefs.
            /// </summary>
            public static int GetInt(string key, int defaultValue = 0)
            {
                if (IsOpened)
                {
                    var newKey = ConvertKey(key);
                    return PlayerPrefs.GetInt(newKey, defaultValue);
                }
                else
                {
                    return defaultValue;
                }
            }
            /// <summary>
            /// Same scoping and save rules as SetString.
            /// </summary>
            public static void SetFloat(string key, float value, bool forceSave = false)
            {
                if (IsOpened)
                {
                    var newKey = ConvertKey(key);
                    PlayerPrefs.SetFloat(newKey, value);
                    if (forceSave) PlayerPrefs.Save();
                }
            }
            /// <summary>
            /// While closed, returns defaultValue (0.0f unless given) without reading PlayerPrefs.
            /// </summary>
            public static float GetFloat(string key, float defaultValue = 0.0f)
            {
                if (IsOpened)
                {
                    var newKey = ConvertKey(key);
                    return PlayerPrefs.GetFloat(newKey, defaultValue);
                }
                else
                {
                    return defaultValue;
                }
            }
            /// <summary>
            /// False while closed, even if keys saved for some player exist.
            /// </summary>
            public static bool HasKey(string key)
            {
                if (IsOpened)
                {
                    var newKey = ConvertKey(key);
                    return PlayerPrefs.HasKey(newKey);
                }
                else
                {
                    return false;
                }
            }
            /// <summary>
            /// The HasKey check skips deleting a missing key, and nothing happens while closed.
            /// </summary>
            public static void DeleteKey(string key)
            {
                if (IsOpened)
                {
                    var newKey = ConvertKey(key);
                    if (PlayerPrefs.HasKey(newKey)) PlayerPrefs.DeleteKey(newKey);
                }
            }
        }
    }

}
