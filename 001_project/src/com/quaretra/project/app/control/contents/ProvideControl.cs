/*
 * Collects the rewards granted to the account into running totals kept per tag. Cards are added to
 * the inventory right away, and a queue of display entries then shows one reward popup after
 * another. Currencies and items are credited to the user only as each popup is closed. Open() must
 * run first so that ProvideList and ViewList exist; AddReward or AddRewards then fill one Provide
 * per tag ("all" when no tag is given), and AddParams queues what is to be shown. Open(callback,
 * tag) starts the chain: OpenPopup reads the head of ViewList, dispatches on its TYPE, and every
 * shown branch removes that head and calls OpenPopup again once the user is done. The stored
 * callback runs when the queue is empty or when no Provide exists for the tag.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ext.Collection.AntiGC;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using com.quaretra.project.client.model.type;
using com.quaretra.project.app.control.based;
using com.quaretra.project.app.view;
using com.quaretra.project.app.view.sub;
using com.quaretra.project.app.view.popup;

namespace com.quaretra.project.app.control.contents
{
		/// <summary>
		/// All state is static and shared, so calling Open() to start a new flow discards the
		/// previous flow's totals and queue; instances of the class hold no data.
		/// </summary>
		public class ProvideControl
		{
				private const string CLASSNAME = "ProvideControl";
				public ProvideControl ()
				{
				}
				/// <summary>
				/// Completion handler stored by Open(callback, tag). Each such call overwrites it,
				/// and OpenPopup invokes it when the queue runs out or when no Provide matches the
				/// tag.
				/// </summary>
				private static Action Callback = null;
				public static bool IsOpened { get; private set; }
				/// <summary>
				/// Resets the flow. Close runs first and drops any earlier collections, so calling
				/// Open twice in a row still leaves a fresh, empty ProvideList and ViewList.
				/// </summary>
				public static void Open ()
				{
						Close ();
						IsOpened = true;
						ProvideList = new Dictionary<string, Provide> ();
						ViewList = new LinkedList<Param> ();
				}

				/// <summary>
				/// Empties both collections but keeps them allocated, so adding can go on without
				/// another Open(); before Open() or after Close() it does nothing.
				/// </summary>
				public static void Clear ()
				{
						if (IsOpened) {
								ProvideList.Clear ();
								ViewList.Clear ();
						}
				}

				/// <summary>
				/// Nulls both collections. After this, any Add*, FindProvide or AddParams call
				/// would dereference null, so Open() must run again before reuse.
				/// </summary>
				public static void Close ()
				{
						if (IsOpened) {
								IsOpened = false;
								ProvideList = null;
								ViewList = null;
						}
				}

				/// <summary>
				/// Wraps each server record in a Data and keeps their order; a null list yields
				/// null rather than an empty list.
				/// </summary>
				public static List<Data> CreateList (List<client.model.account.RecentProvide> list)
				{
						if (list != null) {
								List<Data> realList = new List<Data> ();
								foreach (var data in list) {
										realList.Add (new Data (data));
								}
								return realList;
						}
						return null;
				}

				// 전체에 대한 정보 리스트
				public static Dictionary<string, Provide> ProvideList { get; private set; }

				// 태그에 대한 정보 찾기
				public static Provide FindProvide (string tag)
				{
						// Requires Open() to have run, since ProvideList is null otherwise. An
						// unknown tag returns null, which every caller uses as the signal to
						// create a new Provide.
						Provide provide = null;
						if (ProvideList.TryGetValue (tag, out provide)) {
								return provide;
						}
						return null;
				}

				//카드 한장씩 추출하기
				private static void ExtractCardSheet (LinkedList<CardRaw> list, CardRaw raw)
				{
						// Merges all cards of raw into the single first node of list, so a sheet
						// list fed only by this method holds one CardRaw whose array grows with
						// each call. Example: a first call with 3 cards stores raw itself as the
						// node; a second call with 2 cards sets that node's array to the 3 old
						// cards plus the 2 new ones. The second raw object is not kept, so its
						// ItemType and PackSpriteIndex are lost.
						var firstNode = list.First;
						var mergedCardItems = new List<InventoryControl.CardItem> ();
						if (firstNode != null) {
								mergedCardItems.AddRange (firstNode.Value.CardItems);
						} else {
								//아직 없다면 먼저 만들고
								list.AddFirst (raw);
						}
						mergedCardItems.AddRange (raw.CardItems);
						// A new array is assigned rather than appended to, with earlier cards
						// first and the newest cards last.
						list.First.Value.CardItems = mergedCardItems.ToArray ();
				}

				// 카드 보관함 증가
				public static void AddCardInventoryExpand (Data data, string tag = "")
				{
						// Every counter method below follows this pattern. An empty tag maps to
						// "all", the first Data for a tag creates its Provide, and later Data for
						// that tag only add their Quantity. Example: two untagged DIAMOND records
						// of 50 and 30 leave PaidDiamond at 80 under "all".
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								// FindProvide has just returned null, so the key is absent and
								// Dictionary.Add cannot throw on a duplicate here.
								ProvideList.Add (tag, provide);
						}
						provide.CardInventoryExpand += data.Quantity;
				}

				// 지급정보 유료 다이아 증가
				public static void AddPaidDiamond (Data data, string tag = "")
				{
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						provide.PaidDiamond += data.Quantity;
				}

				// 지급정보 무료 다이아 증가
				public static void AddFreeDiamond (Data data, string tag = "")
				{
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						provide.FreeDiamond += data.Quantity;
				}

				// 지급정보 유료 리듬포인트 증가
				public static void AddPaidRhythmPoint (Data data, string tag = "")
				{
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						provide.PaidRhythmPoint += data.Quantity;
				}

				// 지급정보 무료 리듬포인트 증가
				public static void AddFreeRhythmPoint (Data data, string tag = "")
				{
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						provide.FreeRhythmPoint += data.Quantity;
				}

				// 지급정보 연소보너스 리듬포인트 증가
				public static void AddBurningTimeBonusRhythmPoint (Data data, string tag = "")
				{
						// Bonus rhythm points are kept apart from free points so the popup can
						// show them as their own lines; they reach the user's free points only
						// when that popup closes.
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						provide.BurningTimeBonusRhythmPoint += data.Quantity;
				}

				// 지급정보 컴백보너스 리듬포인트 증가
				public static void AddComebackBonusRhythmPoint (Data data, string tag = "")
				{
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						provide.ComebackBonusRhythmPoint += data.Quantity;
				}

				// 지급정보 유료 헤드폰 증가
				public static void AddPaidHeadphone (Data data, string tag = "")
				{
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						provide.PaidHeadphone += data.Quantity;
				}

				// 지급정보 무료 헤드폰 증가
				public static void AddFreeHeadphone (Data data, string tag = "")
				{
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						provide.FreeHeadphone += data.Quantity;
				}

				// 지급정보 닉네임 변경권 증가
				public static void AddNicknameChanger (Data data, string tag = "")
				{
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						provide.NicknameChanger += data.Quantity;
				}

				// 카드 배열 만들기
				public static InventoryControl.CardItem[] CollectCards (Data provide)
				{
						// Only the four card-pack categories produce cards. Any other ItemType, or
						// a pack with no context, yields an empty array, never null. Each item
						// built here is flagged IsNew.
						var realList = new List<InventoryControl.CardItem> ();
						switch (provide.ItemType) {
						case ItemCategory.CARD_PACK_NORMAL:
						case ItemCategory.CARD_PACK_PREMIUM:
						case ItemCategory.CARD_PACK_SPECIAL:
						case ItemCategory.CARD_PACK_EVENT:
								var cards = provide.ToCard ();
								if (cards != null) {
										var itemList = new List<InventoryControl.CardItem> (cards.Count);
										foreach (var card in cards) {
												var item = new InventoryControl.CardItem (card);
												if (item != null) {
														item.IsNew = true;
														itemList.Add (item);
												}
										}
										realList.AddRange (itemList);
								}
								break;
						}
						return realList.ToArray ();
				}

				// 카드 팩 Normal
				private static void AddCardPack_Normal (Data data, string tag = "")
				{
						// Cards enter the inventory at once, before any popup; only the display
						// data waits in the Provide. Quantities of exactly 5, 10 or 30 become
						// their own pack entry with sprite index 0, 1 or 2 and are shown one by
						// one. Any other quantity, such as 1 or 7, keeps -1 and is merged into
						// NormalCardSheet instead.
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						var items = CollectCards (data);
						if (items != null && 0 < items.Length) {
								// 인벤토리에 추가
								InventoryControl.AddCardList (items);
								var raw = new CardRaw ();
								raw.CardItems = items;
								raw.ItemType = data.ItemType;
								raw.PackSpriteIndex = -1;
								switch (data.Quantity) {
								case 5:
										raw.PackSpriteIndex = 0;
										break;
								case 10:
										raw.PackSpriteIndex = 1;
										break;
								case 30:
										raw.PackSpriteIndex = 2;
										break;
								}
								if (raw.PackSpriteIndex != -1) {
										provide.CardPack.AddLast (raw);
								} else {
										ExtractCardSheet (provide.NormalCardSheet, raw);
								}
						}
				}

				// 카드 팩 Premium
				private static void AddCardPack_Premium (Data data, string tag = "")
				{
						// Works like the normal pack but uses sprite indices 3, 4 and 5 for
						// quantities 5, 10 and 30, and PremiumCardSheet for every other quantity.
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						var items = CollectCards (data);
						if (items != null && 0 < items.Length) {
								// 인벤토리에 추가
								InventoryControl.AddCardList (items);
								var raw = new CardRaw ();
								raw.CardItems = items;
								raw.ItemType = data.ItemType;
								raw.PackSpriteIndex = -1;
								switch (data.Quantity) {
								case 5:
										raw.PackSpriteIndex = 3;
										break;
								case 10:
										raw.PackSpriteIndex = 4;
										break;
								case 30:
										raw.PackSpriteIndex = 5;
										break;
								}
								if (raw.PackSpriteIndex != -1) {
										provide.CardPack.AddLast (raw);
								} else {
										ExtractCardSheet (provide.PremiumCardSheet, raw);
								}
						}
				}

				// 카드 팩 Beginner
				private static void AddCardPack_Beginner (Data data, string tag = "")
				{
						// Always queued as a pack entry with sprite index 6, whatever the
						// quantity, so it never merges into a sheet.
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						var items = CollectCards (data);
						if (items != null && 0 < items.Length) {
								// 인벤토리에 추가
								InventoryControl.AddCardList (items);
								var raw = new CardRaw ();
								raw.CardItems = items;
								raw.ItemType = data.ItemType;
								raw.PackSpriteIndex = 6;
								provide.CardPack.AddLast (raw);
						}
				}

				// 카드 팩 Super
				private static void AddCardPack_Super (Data data, string tag = "")
				{
						// Always merged into SuperCardSheet; the -1 sprite index marks the cards
						// as sheet content.
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						var items = CollectCards (data);
						if (items != null && 0 < items.Length) {
								// 인벤토리에 추가
								InventoryControl.AddCardList (items);
								var raw = new CardRaw ();
								raw.CardItems = items;
								raw.ItemType = data.ItemType;
								raw.PackSpriteIndex = -1;
								ExtractCardSheet (provide.SuperCardSheet, raw);
						}
				}

				// 카드 팩 Special
				private static void AddCardPack_Special (Data data, string tag = "")
				{
						// Special cards are always merged into SpecialCardSheet, giving one
						// combined popup for them.
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						var items = CollectCards (data);
						if (items != null && 0 < items.Length) {
								// 인벤토리에 추가
								InventoryControl.AddCardList (items);
								var raw = new CardRaw ();
								raw.CardItems = items;
								raw.ItemType = data.ItemType;
								raw.PackSpriteIndex = -1;
								ExtractCardSheet (provide.SpecialCardSheet, raw);
						}
				}

				// 카드 팩 Event
				private static void AddCardPack_Event (Data data, string tag = "")
				{
						// Event cards are always merged into EventCardSheet, the last group
						// OpenCard walks.
						tag = !string.IsNullOrEmpty (tag) ? tag : "all";
						var provide = FindProvide (tag);
						if (provide == null) {
								provide = new Provide (data);
								ProvideList.Add (tag, provide);
						}
						var items = CollectCards (data);
						if (items != null && 0 < items.Length) {
								// 인벤토리에 추가
								InventoryControl.AddCardList (items);
								var raw = new CardRaw ();
								raw.CardItems = items;
								raw.ItemType = data.ItemType;
								raw.PackSpriteIndex = -1;
								ExtractCardSheet (provide.EventCardSheet, raw);
						}
				}

				// 지급하기
				public static void AddReward (Data data, string tag = "")
				{
						// With a tag, only records carrying exactly that tag are credited, and
						// they are stored under that tag. With no tag, every record is credited
						// under "all". Item categories without a case here are ignored.
						if (string.IsNullOrEmpty (tag) || data.Tag == tag) {
								switch (data.ItemType) {
								case ItemCategory.CARD_PACK_NORMAL:
										AddCardPack_Normal (data, tag);
										break;
								case ItemCategory.CARD_PACK_PREMIUM:
										AddCardPack_Premium (data, tag);
										break;
								case ItemCategory.CARD_PACK_SPECIAL:
										AddCardPack_Special (data, tag);
										break;
								case ItemCategory.CARD_PACK_EVENT:
										AddCardPack_Event (data, tag);
										break;
								case ItemCategory.CARD_INVENTORY_EXPAND:
										AddCardInventoryExpand (data, tag);
										break;
								case ItemCategory.DIAMOND:
										AddPaidDiamond (data, tag);
										break;
								case ItemCategory.RHYTHM_POINT:
										AddPaidRhythmPoint (data, tag);
										break;
								case ItemCategory.HEADPHONE:
										AddPaidHeadphone (data, tag);
										break;
								case ItemCategory.NICKNAME_CHANGER:
										AddNicknameChanger (data, tag);
										break;
								case ItemCategory.FREE_DIAMOND:
										AddFreeDiamond (data, tag);
										break;
								case ItemCategory.FREE_RHYTHM_POINT:
										AddFreeRhythmPoint (data, tag);
										break;
								case ItemCategory.FREE_HEADPHONE:
										AddFreeHeadphone (data, tag);
										break;
								}
						}
				}

				/// <summary>
				/// The tag filter here repeats the one in AddReward, so matching records pass both
				/// checks and are credited once. A null list does nothing.
				/// </summary>
				public static void AddRewards (List<Data> dataList, string tag = "")
				{
						if (dataList != null) {
								foreach (var data in dataList) {
										if (string.IsNullOrEmpty (tag) || data.Tag == tag) {
												AddReward (data, tag);
										}
								}
						}
				}

				// 지급이후 보여질 정보 리스트
				public static LinkedList<Param> ViewList { get; private set; }

				// 리스트에 추가하기
				public static void AddParams (Param p)
				{
						// TYPE.All expands into one entry for each type from Card through
						// NicknameChanger, in enum order, and all of them share the same texts.
						// Unlock is left out because it comes before Card. The loop depends on All
						// staying the last member of TYPE.
						if (p.type == TYPE.All) {
								for (var type = TYPE.Card; type < TYPE.All; ++type) {
										ViewList.AddLast (new Param (type, p.icon, p.title, p.btnOkText, p.message));
								}
						} else {
								ViewList.AddLast (p);
						}
				}

				// 보여줄 객체 팝업 소환
				public static void Open (Action callback, string tag = "")
				{
						// When the client reports new messages, the message list is fetched first
						// behind a loading indicator, and the popups open only in that request's
						// callback. Otherwise they open at once.
						Callback = callback;
						if (Client.isNewMessage) {
								LoadingIndicator.Active ();
								MessageControl.GetMessageList (true, result => {
										LoadingIndicator.Complete ();
										OpenPopup (tag);
								});
						}
						else {
								OpenPopup (tag);
						}
				}

				/// <summary>
				/// Shows only the head of ViewList. Each handler removes that head and re-enters
				/// here after its popup closes, so the queue drains one entry at a time. An empty
				/// tag looks up "all", which matches where AddReward stores untagged rewards.
				/// </summary>
				private static void OpenPopup (string tag = "")
				{
						if (ViewList != null && 0 < ViewList.Count) {
								var provide = FindProvide (!string.IsNullOrEmpty (tag) ? tag : "all");
								if (provide != null) {
										var info = ViewList.First.Value;
										switch (info.type) {
										case TYPE.Unlock:
												OpenUnlock (provide, info, tag);
												break;
										case TYPE.Card:
												OpenCard (provide, info, tag);
												break;
										case TYPE.Cash:
												OpenDiamond (provide, info, tag);
												break;
										case TYPE.Gold:
												OpenRhythmPoint (provide, info, tag);
												break;
										case TYPE.Ticket:
												OpenHeadphone (provide, info, tag);
												break;
										case TYPE.NicknameChanger:
												OpenNicknameChanger (provide, info, tag);
												break;
										}
								} else {
										// With no Provide for the tag there is nothing to show, so
										// the rest of the queue is dropped before the callback
										// runs.
										ViewList.Clear ();
										if (Callback != null) {
												Callback.Invoke ();
										}
								}
						} else {
								if (Callback != null) {
										Callback.Invoke ();
								}
						}
				}

				/// <summary>
				/// Walks the card groups in the order pack, normal, premium, super, special, event.
				/// An empty list is skipped by recursing with the next CARD_TYPE, and each group's
				/// viewer calls back here with the following type after its last node. At None, a
				/// pending inventory-full notice is shown first; its flag is cleared before
				/// re-entering None, so the second pass goes on to the card book popup.
				/// </summary>
				private static void OpenCard (Provide provide, Param info, string tag = "", CARD_TYPE type = CARD_TYPE.Pack)
				{
						if (type == CARD_TYPE.Pack) {
								if (provide.CardPack != null && 0 < provide.CardPack.Count) {
										OpenCardPack (provide, info, provide.CardPack.First, tag);
								} else {
										OpenCard (provide, info, tag, CARD_TYPE.Normal);
								}
						} else if (type == CARD_TYPE.Normal) {
								if (provide.NormalCardSheet != null && 0 < provide.NormalCardSheet.Count) {
										OpenNormalCardSheet (provide, info, provide.NormalCardSheet.First, tag);
								} else {
										OpenCard (provide, info, tag, CARD_TYPE.Premium);
								}
						} else if (type == CARD_TYPE.Premium) {
								if (provide.PremiumCardSheet != null && 0 < provide.PremiumCardSheet.Count) {
										OpenPremiumCardSheet (provide, info, provide.PremiumCardSheet.First, tag);
								} else {
										OpenCard (provide, info, tag, CARD_TYPE.Super);
								}
						} else if (type == CARD_TYPE.Super) {
								if (provide.SuperCardSheet != null && 0 < provide.SuperCardSheet.Count) {
										OpenSuperCardSheet (provide, info, provide.SuperCardSheet.First, tag);
								} else {
										OpenCard (provide, info, tag, CARD_TYPE.Special);
								}
						} else if (type == CARD_TYPE.Special) {
								if (provide.SpecialCardSheet != null && 0 < provide.SpecialCardSheet.Count) {
										OpenSpecialCardSheet (provide, info, provide.SpecialCardSheet.First, tag);
								} else {
										OpenCard (provide, info, tag, CARD_TYPE.Event);
								}
						} else if (type == CARD_TYPE.Event) {
								if (provide.EventCardSheet != null && 0 < provide.EventCardSheet.Count) {
										OpenEventCardSheet (provide, info, provide.EventCardSheet.First, tag);
								} else {
										OpenCard (provide, info, tag, CARD_TYPE.None);
								}
						} else {
								if (MessageControl.IsNewInventoryFullMessage) {	
										ViewControl.OpenInventoryFullPopup (() => {
												MessageControl.IsNewInventoryFullMessage = false;
												OpenCard (provide, info, tag, CARD_TYPE.None);
										});
								}
								else {
										ViewControl.OpenCardBookGradeupPopup (() => {
												// The Card entry leaves the queue only here, after
												// every card group has been shown.
												ViewList.RemoveFirst ();
												OpenPopup (tag);
										});
								}
						}
				}

				/// <summary>
				/// Shows pack nodes one at a time by following node.Next; the list is read but not
				/// emptied. Large card images are preloaded before each popup opens. A tag
				/// containing "tutorialNormalCardPack30" sets the popup's autoEquip argument to
				/// true.
				/// </summary>
				private static void OpenCardPack (Provide provide, Param info, LinkedListNode<CardRaw> node, string tag = "")
				{
						if (node != null) {
								var tutorialNormalCardPack30 = false;
								if (tag.Contains ("tutorialNormalCardPack30")) {
										tutorialNormalCardPack30 = true;
								}
								var raw = node.Value;
								var fileList = new List<WWWFile.DownloadPath> ();
								var cardParams = new List<CardLargeView.Params> ();
								for (int idx = 0, len = raw.CardItems.Length; idx < len; ++idx) {
										var card = raw.CardItems [idx];
										card.ExtractLargeImagePath (fileList);
										cardParams.Add (ViewControl.GetLargeCardViewData (card));
								}
								LoadingIndicator.Active ();
								AssetControl.PreloadTexture (fileList, () => {
										LoadingIndicator.Complete ();
										OpenCardGetPopup (info, raw, cardParams, tutorialNormalCardPack30, autoEquip => {
												if (autoEquip) {
														CardAutoEquip (raw.CardItems, () => {
																// After the last pack node, node.Next is null, and
																// the else branch hands control to the normal sheet.
																OpenCardPack (provide, info, node.Next, tag);
														});
												} else {
														OpenCardPack (provide, info, node.Next, tag);
												}
										});
								});
						} else {
								OpenCard (provide, info, tag, CARD_TYPE.Normal);
						}
				}

				/// <summary>
				/// Shared loader for sheet nodes. It preloads every large image of the node's
				/// cards, opens the get-card popup with autoEquip false, and passes the user's
				/// equip choice to callback. node must not be null; every caller checks this first.
				/// </summary>
				private static void OpenCardSheet (Param info, LinkedListNode<CardRaw> node, Action<bool> callback)
				{
						var raw = node.Value;
						var fileList = new List<WWWFile.DownloadPath> ();
						var cardParams = new List<CardLargeView.Params> ();
						foreach (var card in raw.CardItems) {
								card.ExtractLargeImagePath (fileList);
								cardParams.Add (ViewControl.GetLargeCardViewData (card));
						}
						LoadingIndicator.Active ();
						AssetControl.PreloadTexture (fileList, () => {
								LoadingIndicator.Complete ();
								OpenCardGetPopup (info, raw, cardParams, false, callback);
						});
				}

				/// <summary>
				/// Builds the get-card popup from the entry's icon and title plus fixed localized
				/// texts and sounds. The skin depends on the card count: a multiple of 10 uses the
				/// ten-card layout, exactly 5 the five-card one, fewer than 5 the single-card one,
				/// and any other count the default. Example: 30 cards pick the ten-card skin, 7 the
				/// default, and 3 the single-card skin.
				/// </summary>
				private static void OpenCardGetPopup (Param info, CardRaw raw, List<CardLargeView.Params> cardParams, bool autoEquip, Action<bool> callback)
				{
						var newParams = new CardGetPopup.Params ();
						newParams.icon = info.icon;
						newParams.title = info.title;
						newParams.btnOkText = LocaleControl.GetString (120104001);
						newParams.btnNextText = LocaleControl.GetString (120104002);
						newParams.btnEquipText = LocaleControl.GetString (120104003);
						newParams.touchText = LocaleControl.GetString (120103001);
						newParams.openNormalSound = AssetControl.SOUND_OPENNORMAL;
						newParams.openPremiumSound = AssetControl.SOUND_OPENPREMIUM;
						newParams.receiveWindSound = AssetControl.SOUND_RECIVEWIND;
						newParams.cardReceiveSound = AssetControl.SOUND_CARDRECIEVE;
						newParams.equipSound = AssetControl.SOUND_EQUIP;
						newParams.itemParams = cardParams;
						newParams.itemSpriteIndex = raw.PackSpriteIndex;
						// Item types without a case leave itemType at its Params default.
						switch (raw.ItemType) {
						case ItemCategory.CARD_PACK_NORMAL:
								newParams.itemType = CardGetPopup.TYPE.Normal;
								break;
						case ItemCategory.CARD_PACK_PREMIUM:
								newParams.itemType = CardGetPopup.TYPE.Premium;
								break;
						case ItemCategory.CARD_PACK_SPECIAL:
						case ItemCategory.CARD_PACK_EVENT:
								newParams.itemType = CardGetPopup.TYPE.One;
								break;
						}
						newParams.autoEquip = autoEquip;

						var count = newParams.itemParams.Count;
						var skin = "Custom/Popup_New_Card_Get";
						// A count of 0 would also take this branch, though callers pass only
						// non-empty card lists.
						if (count % 10 == 0) {
								skin = "Custom/Popup_New_10Card_Get";
						} else if (count == 5) {
								skin = "Custom/Popup_New_5Card_Get";
						} else if (count < 5) {
								skin = "Custom/Popup_New_1Card_Get";
						}

						// The button result is cast to CardGetPopup.Result, and only its isEquip
						// flag is passed on.
						Popup.Open (skin, newParams, (pop, btn) => {
								var result = (CardGetPopup.Result)btn;
								if (callback != null) {
										callback (result.isEquip);
								}
						});
				}

				/// <summary>
				/// Walks NormalCardSheet node by node, equipping better cards when the user asks,
				/// and passes to the premium group when the list runs out. The sheet walkers below
				/// differ only in their list and successor. When a list is filled only through
				/// ExtractCardSheet it has one merged node, so one popup.
				/// </summary>
				private static void OpenNormalCardSheet (Provide provide, Param info, LinkedListNode<CardRaw> node, string tag = "")
				{
						if (node != null) {
								OpenCardSheet (info, node, isEquip => {
										if (isEquip) {
												var raw = node.Value;
												CardAutoEquip (raw.CardItems, () => {
														OpenNormalCardSheet (provide, info, node.Next, tag);
												});
										} else {
												OpenNormalCardSheet (provide, info, node.Next, tag);
										}
								});
						} else {
								OpenCard (provide, info, tag, CARD_TYPE.Premium);
						}
				}


				/// <summary>
				/// After the premium sheet, control passes to the super sheet.
				/// </summary>
				private static void OpenPremiumCardSheet (Provide provide, Param info, LinkedListNode<CardRaw> node, string tag = "")
				{
						if (node != null) {
								OpenCardSheet (info, node, isEquip => {
										if (isEquip) {
												var raw = node.Value;
												CardAutoEquip (raw.CardItems, () => {
														OpenPremiumCardSheet (provide, info, node.Next, tag);
												});
										} else {
												OpenPremiumCardSheet (provide, info, node.Next, tag);
										}
								});
						} else {
								OpenCard (provide, info, tag, CARD_TYPE.Super);
						}
				}

				/// <summary>
				/// After the super sheet, control passes to the special sheet.
				/// </summary>
				private static void OpenSuperCardSheet (Provide provide, Param info, LinkedListNode<CardRaw> node, string tag = "")
				{
						if (node != null) {
								OpenCardSheet (info, node, isEquip => {
										if (isEquip) {
												var raw = node.Value;
												CardAutoEquip (raw.CardItems, () => {
														OpenSuperCardSheet (provide, info, node.Next, tag);
												});
										} else {
												OpenSuperCardSheet (provide, info, node.Next, tag);
										}
								});
						} else {
								OpenCard (provide, info, tag, CARD_TYPE.Special);
						}
				}

				/// <summary>
				/// After the special sheet, control passes to the event sheet.
				/// </summary>
				private static void OpenSpecialCardSheet (Provide provide, Param info, LinkedListNode<CardRaw> node, string tag = "")
				{
						if (node != null) {
								OpenCardSheet (info, node, isEquip => {
										if (isEquip) {
												var raw = node.Value;
												CardAutoEquip (raw.CardItems, () => {
														OpenSpecialCardSheet (provide, info, node.Next, tag);
												});
										} else {
												OpenSpecialCardSheet (provide, info, node.Next, tag);
										}
								});
						} else {
								OpenCard (provide, info, tag, CARD_TYPE.Event);
						}
				}

				/// <summary>
				/// The event sheet is last; after it, OpenCard runs with None to finish the Card
				/// entry.
				/// </summary>
				private static void OpenEventCardSheet (Provide provide, Param info, LinkedListNode<CardRaw> node, string tag = "")
				{
						if (node != null) {
								OpenCardSheet (info, node, isEquip => {
										if (isEquip) {
												var raw = node.Value;
												CardAutoEquip (raw.CardItems, () => {
														OpenEventCardSheet (provide, info, node.Next, tag);
												});
										} else {
												OpenEventCardSheet (provide, info, node.Next, tag);
										}
								});
						} else {
								OpenCard (provide, info, tag, CARD_TYPE.None);
						}
				}

				// 카드 자동 장착
				private static void CardAutoEquip (InventoryControl.CardItem[] cardItems, Action callback)
				{
						//아티스트별로 큰 능력치의 카드를 찾아서 교체함
						var pickupSameList = new FastArray<InventoryControl.CardItem> (cardItems.Length);
						// Keeps, for each artist code, the new card with the highest StatSummary.
						// It then sends only the cards InventoryControl.IsBetterCard accepts, in
						// one MulitEquip request. Example: A (artist 1, stat 40), B (artist 1,
						// stat 55) and C (artist 2, stat 30) reduce to B and C. On equal stats the
						// earlier card stays, because the comparison is strict. callback runs
						// after the request returns, or at once if no card is better.
						for (int idx = 0, len = cardItems.Length; idx < len; ++idx) {
								var newCard = cardItems [idx];
								InventoryControl.CardItem card = null;
								//아티스트코드 비교
								for (int idx2 = 0, len2 = pickupSameList.Count; idx2 < len2; ++idx2) {
										if (pickupSameList [idx2].Card.ArtistCode == newCard.Card.ArtistCode) {
												card = pickupSameList [idx2];
												break;
										}
								}
								if (card == null) {
										pickupSameList.Add (newCard);
								} else {
										//비교
										if (card.StatSummary < newCard.StatSummary) {
												// Remove then Add moves the winning card to the end,
												// which is harmless because the later filter ignores
												// order.
												pickupSameList.Remove (card);
												pickupSameList.Add (newCard);
										}
								}
						}
						var betterCards = new List<InventoryControl.CardItem> ();
						for (int idx = 0, len = pickupSameList.Count; idx < len; ++idx) {
								var item = pickupSameList [idx];
								if (InventoryControl.IsBetterCard (item)) {
										betterCards.Add (item);
								}
						}

						if (0 < betterCards.Count) {
								LoadingIndicator.Active ();
								InventoryControl.MulitEquip (betterCards.ToArray (), result => {
										LoadingIndicator.Complete ();
										if (callback != null) {
												callback ();
										}
								});
						} else if (callback != null) {
								callback ();
						}
				}

				/// <summary>
				/// Shows a reward popup of type Unlock built only from the entry's texts, then
				/// advances the queue; no counter is read or credited.
				/// </summary>
				private static void OpenUnlock (Provide provide, Param info, string tag = "clearReward")
				{
						var newParams = new RewardPopup.Params ();
						newParams.icon = info.icon;
						newParams.title = info.title;
						newParams.btnOkText = info.btnOkText;
						newParams.type = RewardPopup.TYPE.Unlock;
						Popup.Open ("Custom/Popup_Reward", newParams, (pop, btn) => {
								ViewList.RemoveFirst ();
								OpenPopup (tag);
						});
				}

				/// <summary>
				/// Shows paid and free diamonds as one sum but credits each part separately, and
				/// only after the popup closes. Example: PaidDiamond 100 and FreeDiamond 20 show
				/// 120, then add 100 and 20 to the user's totals. A zero sum skips the popup and
				/// just advances the queue.
				/// </summary>
				private static void OpenDiamond (Provide provide, Param info, string tag = "")
				{
						var value = (provide.PaidDiamond + provide.FreeDiamond);
						if (value > 0) {
								var newParams = new RewardPopup.Params ();
								newParams.icon = info.icon;
								newParams.title = info.title;
								newParams.btnOkText = info.btnOkText;
								newParams.type = RewardPopup.TYPE.Diamond;
								newParams.value = value;
								Popup.Open ("Custom/Popup_Reward", newParams, (pop, btn) => {
										UserControl.PaidDiamond += provide.PaidDiamond;
										UserControl.FreeDiamond += provide.FreeDiamond;
										ViewList.RemoveFirst ();
										OpenPopup (tag);
								});
						} else {
								ViewList.RemoveFirst ();
								OpenPopup (tag);
						}
				}

				/// <summary>
				/// The shown value is paid plus free points. The burning-time and comeback bonuses
				/// appear as separate lines, each marked valid only when positive, and are added to
				/// the user's free points on close. Example: paid 0, free 100 and a burning bonus
				/// of 20 show 100 with a 20 bonus line and raise FreeRhythmPoint by 120. If paid
				/// plus free is zero the popup is skipped, and no bonus is shown or credited.
				/// </summary>
				private static void OpenRhythmPoint (Provide provide, Param info, string tag = "")
				{
						var value = (provide.PaidRhythmPoint + provide.FreeRhythmPoint);
						if (value > 0) {
								var newParams = new RewardPopup.Params ();
								newParams.icon = info.icon;
								newParams.title = info.title;
								newParams.btnOkText = info.btnOkText;
								newParams.type = RewardPopup.TYPE.RhythmPoint;
								newParams.value = value;
								newParams.burningTime = new RewardPopup.Bonus () {
										isValid = (0 < provide.BurningTimeBonusRhythmPoint),
										bonus = provide.BurningTimeBonusRhythmPoint,
										text = LocaleControl.GetString (100703017),
								};
								newParams.comeback = new RewardPopup.Bonus () {
										isValid = (0 < provide.ComebackBonusRhythmPoint),
										bonus = provide.ComebackBonusRhythmPoint,
										text = LocaleControl.GetString (100703020),
								};
								Popup.Open ("Custom/Popup_Reward", newParams, (pop, btn) => {
										UserControl.PaidRhythmPoint += provide.PaidRhythmPoint;
										UserControl.FreeRhythmPoint += provide.FreeRhythmPoint;
										if (0 < provide.BurningTimeBonusRhythmPoint) {
												UserControl.FreeRhythmPoint += provide.BurningTimeBonusRhythmPoint;
										}
										if (0 < provide.ComebackBonusRhythmPoint) {
												UserControl.FreeRhythmPoint += provide.ComebackBonusRhythmPoint;
										}
										ViewList.RemoveFirst ();
										OpenPopup (tag);
								});
						} else {
								ViewList.RemoveFirst ();
								OpenPopup (tag);
						}
				}

				/// <summary>
				/// Headphones follow the diamond flow: the sum is shown, the paid and free amounts
				/// are credited separately on close, and a zero sum skips ahead.
				/// </summary>
				private static void OpenHeadphone (Provide provide, Param info, string tag = "")
				{
						var value = (provide.PaidHeadphone + provide.FreeHeadphone);
						if (value > 0) {
								var newParams = new RewardPopup.Params ();
								newParams.icon = info.icon;
								newParams.title = info.title;
								newParams.btnOkText = info.btnOkText;
								newParams.type = RewardPopup.TYPE.Headphone;
								newParams.value = value;
								Popup.Open ("Custom/Popup_Reward", newParams, (pop, btn) => {
										UserControl.PaidHeadphone += provide.PaidHeadphone;
										UserControl.FreeHeadphone += provide.FreeHeadphone;
										ViewList.RemoveFirst ();
										OpenPopup (tag);
								});
						} else {
								ViewList.RemoveFirst ();
								OpenPopup (tag);
						}
				}

				/// <summary>
				/// The entry's message, if any, is a format string whose {0} receives the count; a
				/// missing message gives empty popup text. The count is credited on close, and zero
				/// skips the popup.
				/// </summary>
				private static void OpenNicknameChanger (Provide provide, Param info, string tag = "")
				{
						if (0 < provide.NicknameChanger) {
								var newParams = new Popup.Params () {
										icon = info.icon,
										title = info.title,
										message = (!string.IsNullOrEmpty (info.message)) ? string.Format (info.message, provide.NicknameChanger) : string.Empty,
										btnOkText = info.btnOkText,
								};
								Popup.Open ("System/Popup_Notice_1Btn", newParams, (pop, btn) => {
										UserControl.NicknameChanger += provide.NicknameChanger;
										ViewList.RemoveFirst ();
										OpenPopup (tag);
								});
						} else {
								ViewList.RemoveFirst ();
								OpenPopup (tag);
						}
				}

				/// <summary>
				/// Order of the card groups that OpenCard walks; None is the final step that closes
				/// the Card entry.
				/// </summary>
				public enum CARD_TYPE
				{
						Pack,
						Normal,
						Premium,
						Super,
						Special,
						Event,
						None,
				}
		
				//보여질 정보 리스트
				public class Param
				{
						/// <summary>
						/// Display entry queued in ViewList. type picks the handler in OpenPopup
						/// and the texts feed its popup; among the handlers, only the nickname
						/// changer reads message.
						/// </summary>
						public TYPE type;
						public string icon;
						public string title;
						public string btnOkText;
						public string message;

						public Param (TYPE type, string icon, string title, string btnOkText, string message = null)
						{
								this.type = type;
								this.icon = icon;
								this.title = title;
								this.btnOkText = btnOkText;
								this.message = message;
						}
				}

				// Provide와 동일하지만 사용위치가 틀림
				public enum TYPE
				{
						/// <summary>
						/// Each member up to NicknameChanger maps to one handler in OpenPopup. All
						/// is an AddParams shorthand and must stay last, since the expansion loop
						/// runs from Card up to it.
						/// </summary>
						Unlock,
						Card,
						Cash,
						Gold,
						Ticket,
						NicknameChanger,
						All,
				}
				// 모든 정보 리스트
				public class Data
				{
						/// <summary>
						/// Read-only view over one server reward record; every property reads the
						/// wrapped record, so a null record makes them throw.
						/// </summary>
						private client.model.account.RecentProvide recentProvide;

						public Data (client.model.account.RecentProvide recentProvide)
						{
								this.recentProvide = recentProvide;
						}

						public string Tag {
								get {
										return recentProvide.tag;
								}
						}

						public ItemCategory ItemType {
								get {
										return recentProvide.item;
								}
						}

						public int Quantity {
								get {
										return recentProvide.quantity;
								}
						}

						public JArray Context {
								get {
										return recentProvide.context;
								}
						}

						public List<client.model.account.Card> ToCard ()
						{
								// A null or empty context means no cards, and CollectCards then
								// builds an empty array.
								if (Context == null || Context.Count == 0) {
										return null;
								}
								// Deserializes the JSON array into card models with Newtonsoft.
								return Context.ToObject <List<client.model.account.Card>> ();
						}

						public override string ToString ()
						{
								// Newtonsoft serializes the public properties, so the output shows
								// Tag, ItemType, Quantity and Context but not the private field.
								return JsonConvert.SerializeObject (this, Formatting.Indented);
						}
				}
				//카드만
				public class CardRaw
				{
						/// <summary>
						/// One display unit of cards: either a pack entry with its sprite index, or
						/// the merged node of a sheet list, where PackSpriteIndex is -1. The index
						/// reaches the popup as itemSpriteIndex.
						/// </summary>
						public InventoryControl.CardItem[] CardItems { get; set; }

						public ItemCategory ItemType { get; set; }

						public int PackSpriteIndex { get; set; }
				}
				//향상된 정보 리스트
				public class Provide
				{
						/// <summary>
						/// Per-tag accumulator. It is created from the first Data seen for a tag,
						/// with empty card lists and zero counters, and every later record for that
						/// tag adds to it. Data keeps only that first record.
						/// </summary>
						public Provide (Data data)
						{
								this.Data = data;
								CardPack = new LinkedList<CardRaw> ();
								NormalCardSheet = new LinkedList<CardRaw> ();
								PremiumCardSheet = new LinkedList<CardRaw> ();
								SuperCardSheet = new LinkedList<CardRaw> ();
								SpecialCardSheet = new LinkedList<CardRaw> ();
								EventCardSheet = new LinkedList<CardRaw> ();
								CardInventoryExpand = 0;
								PaidDiamond = 0;
								FreeDiamond = 0;
								PaidRhythmPoint = 0;
								FreeRhythmPoint = 0;
								BurningTimeBonusRhythmPoint = 0;
								ComebackBonusRhythmPoint = 0;
								PaidHeadphone = 0;
								FreeHeadphone = 0;
								NicknameChanger = 0;
						}

						public Data Data { get; private set; }

						public LinkedList<CardRaw> CardPack { get; set; }

						public LinkedList<CardRaw> NormalCardSheet { get; set; }

						public LinkedList<CardRaw> PremiumCardSheet { get; set; }

						public LinkedList<CardRaw> SuperCardSheet { get; set; }

						public LinkedList<CardRaw> SpecialCardSheet { get; set; }

						public LinkedList<CardRaw> EventCardSheet { get; set; }

						public int CardInventoryExpand { get; set; }

						public int PaidDiamond { get; set; }

						public int FreeDiamond { get; set; }

						public int PaidRhythmPoint { get; set; }

						public int FreeRhythmPoint { get; set; }

						public int BurningTimeBonusRhythmPoint { get; set; }

						public int ComebackBonusRhythmPoint { get; set; }

						public int PaidHeadphone { get; set; }

						public int FreeHeadphone { get; set; }

						public int NicknameChanger { get; set; }
				}
		}
}
