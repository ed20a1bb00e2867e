/*
 * Builds and sends the card inventory requests (equipping, unequipping, selling, strengthening and
 * listing cards) through client.request, each under the "CardInventory" group with the current
 * Client.userObjectID and Client.accessToken attached. Every method returns the NetworkHandler
 * from client.request and reports back through the caller's callback, which may be null. Upgrade
 * and intensify turn a successful result into a CardIntensify, and getCardList loads the card list
 * into Storage before the callback runs. The other requests pass the handle on untouched. Lists of
 * card ids travel as JSON array strings, not as arrays.
 */
using NetworkHandler = Client.NetworkHandler;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using com.quaretra.project.client.model.account;
using com.quaretra.project.client.model.type;
using com.quaretra.project.client.storage;

namespace com.quaretra.project.client.command
{
    /// <summary>
    /// Holds only static request builders; the constructor adds nothing to the base ICommand.
    /// </summary>
    public class CardInventory : ICommand
    {
        public CardInventory() : base()
        {
        }

        /// <summary>
        // カード장착
        /// </summary>
        public static NetworkHandler equip(Action<NetworkHandler> callback, long cardObjectID)
        {
            // Every request here passes false as the flag after the callback; StageComplete in
            // Game is the only call that passes true.
            return client.request((NetworkHandler handle) =>
            {
                // The callback is optional; when it is null the request is still sent and its
                // result is ignored.
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "CardInventory", "Equip",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"CardObjectID", cardObjectID},
            });
        }

        public static NetworkHandler multiEquip(Action<NetworkHandler> callback, long[] cardObjectID)
        {
            // The array is sent as one JSON string under the same CardObjectID key that equip uses
            // for a single long. For example, {11, 12, 13} becomes "[11,12,13]" and an empty array
            // becomes "[]".
            string cardObjectIDs = JsonConvert.SerializeObject(cardObjectID);
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "CardInventory", "MultiEquip",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"CardObjectID", cardObjectIDs},
            });
        }

        /// <summary>
        // 카드장착해제
        /// </summary>
        public static NetworkHandler unequip(Action<NetworkHandler> callback, long cardObjectID)
        {
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "CardInventory", "Unequip",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"CardObjectID", cardObjectID},
            });
        }

        /// <summary>
        // 卡强化
        /// </summary>
        public static NetworkHandler upgrade(Action<NetworkHandler, CardIntensify> callback, long requestCardObjectID, Int16 priceRate, long targetCardObjectID)
        {
            // priceRate goes to the server under the DiscountRate key. The request card and the
            // target card are sent as two single ids, unlike intensify, which sends its materials
            // as a list.
            return client.request((NetworkHandler handle) =>
            {
                // Stays null when the request fails, so a callback must check handle.isSucceed
                // before it uses the CardIntensify.
                CardIntensify result = null;
                if (handle.isSucceed)
                {
                    JObject from = (JObject)handle.response.result;
                    result = from.ToObject<CardIntensify>();
                }
                if (callback != null)
                {
                    callback(handle, result);
                }
            }, false, "CardInventory", "Upgrade",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"RequestCardObjectID", requestCardObjectID},
                {"TargetCardObjectID", targetCardObjectID},
                {"DiscountRate", priceRate},
            });
        }

        /// <summary>
        // 卡强化
        /// </summary>
        public static NetworkHandler intensify(Action<NetworkHandler, CardIntensify> callback, long intensifyCardObjectID, Int16 priceRate, params long[] materialCardObjectID)
        {
            // This overload sends TutorialStep.NONE. Normal strengthening and tutorial
            // strengthening therefore reach the same Intensify action and differ only in the Step
            // value.
            return intensifyImpl(callback, intensifyCardObjectID, priceRate, TutorialStep.NONE, materialCardObjectID);
        }

        /// <summary>
        // 卡强化
        /// </summary>
        public static NetworkHandler intensify(Action<NetworkHandler, CardIntensify> callback, long intensifyCardObjectID, Int16 priceRate, TutorialStep step, params long[] materialCardObjectID)
        {
            return intensifyImpl(callback, intensifyCardObjectID, priceRate, step, materialCardObjectID);
        }

        /// <summary>
        /// Shared body of both intensify overloads; the step enum is sent by its integer value
        /// under Step.
        /// </summary>
        static NetworkHandler intensifyImpl(Action<NetworkHandler, CardIntensify> callback, long intensifyCardObjectID, Int16 priceRate, TutorialStep step, params long[] materialCardObjectID)
        {
            // The params materials become one JSON string. For example, intensify(cb, 5, 100, 7,
            // 8) sends RequestCardObjectID 5, DiscountRate 100 and TargetCardObjectIDList "[7,8]".
            // A call with no materials sends "[]".
            string materialCardObjectIDs = JsonConvert.SerializeObject(materialCardObjectID);
            return client.request((NetworkHandler handle) =>
            {
                CardIntensify result = null;
                if (handle.isSucceed)
                {
                    JObject from = (JObject)handle.response.result;
                    result = from.ToObject<CardIntensify>();
                }
                if (callback != null)
                {
                    callback(handle, result);
                }
            }, false, "CardInventory", "Intensify",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"RequestCardObjectID", intensifyCardObjectID},
                {"TargetCardObjectIDList", materialCardObjectIDs},
                {"DiscountRate", priceRate},
                {"Step", (int)step}
            });

        }

        /// <summary>
        // 카드판매
        /// </summary>
        public static NetworkHandler sell(Action<NetworkHandler> callback, long cardObjectID)
        {
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "CardInventory", "Sell",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
                {"CardObjectID", cardObjectID},
            });
        }

        /// <summary>
        // 카드획득
        /// </summary>
        public static NetworkHandler getCardList(Action<NetworkHandler> callback)
        {
            return client.request((NetworkHandler handle) =>
            {
                if (handle.isSucceed)
                {
                    JObject from = (JObject)handle.response.result;
                    Hashtable result = from.ToObject<Hashtable>();
                    // The cards are read from the "CardList" key and deserialized into Card
                    // objects. They are then handed to Storage<long, Card>.Open, keyed by each
                    // card's objectID, under the name "Storage".
                    JArray cardList = (JArray)result["CardList"];
                    Storage<long, Card>.Open(cardList.ToObject<Card[]>(),
                    delegate (Card v)
                    {
                        return v.objectID;
                    }, "Storage");
                }
                // Storage is opened before the callback runs, so the callback can read the
                // refreshed cards; on failure Storage is left as it was.
                if (callback != null)
                {
                    callback(handle);
                }
            }, false, "CardInventory", "GetCardList",
            new Hashtable()
            {
                {"UserObjectID", Client.userObjectID},
                {"AccessToken", Client.accessToken},
            });
        }

    }

}
