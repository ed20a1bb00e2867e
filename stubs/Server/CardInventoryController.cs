// The card inventory of the user a request names: equipping, selling, upgrading and listing the user's "Cards".
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public sealed class CardInventoryController
    {
        private readonly JObject state;

        public CardInventoryController(JObject state)
        {
            this.state = state;
        }

        public Reply Equip(JObject request) { return SetEquip(request, true); }
        public Reply Unequip(JObject request) { return SetEquip(request, false); }

        /// <summary>The cards named in the JSON string become the equipped ones.</summary>
        public Reply MultiEquip(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                var ids = Ids(request["CardObjectID"]);
                if (ids.Any(id => Card(user, id) == null))
                {
                    return Reply.Fail(Codes.NoData);
                }
                foreach (JObject card in user["Cards"])
                {
                    card["equip"] = ids.Contains((long)card["objectID"]);
                }
                return Reply.Ok();
            });
        }

        public Reply Sell(JObject request)
        {
            return AccessToken.Serve(state, request, user =>
            {
                var card = Card(user, (long)request["CardObjectID"]);
                if (card == null)
                {
                    return Reply.Fail(Codes.NoData);
                }
                card.Remove();
                return Reply.Ok();
            });
        }

        /// <summary>The target card is used up and the requested card goes up a grade.</summary>
        public Reply Upgrade(JObject request)
        {
            return Use(request, new[] { (long)request["TargetCardObjectID"] }, "grade");
        }

        /// <summary>The material cards are used up and the requested card goes up a level for each.</summary>
        public Reply Intensify(JObject request)
        {
            return Use(request, Ids(request["TargetCardObjectIDList"]), "level", (int)request["Step"]);
        }

        public Reply GetCardList(JObject request)
        {
            return AccessToken.Serve(state, request, user => Reply.Ok(new JObject { { "CardList", user["Cards"] } }));
        }

        private static JObject Card(JObject user, long objectID)
        {
            return user["Cards"].Cast<JObject>().FirstOrDefault(card => (long)card["objectID"] == objectID);
        }

        /// <summary>The ids of a JSON array sent as one string, such as "[5,9]".</summary>
        private static long[] Ids(JToken sent)
        {
            return ((JArray)JToken.Parse((string)sent)).Select(id => (long)id).ToArray();
        }

        private Reply SetEquip(JObject request, bool equip)
        {
            return AccessToken.Serve(state, request, user =>
            {
                var card = Card(user, (long)request["CardObjectID"]);
                if (card == null)
                {
                    return Reply.Fail(Codes.NoData);
                }
                card["equip"] = equip;
                return Reply.Ok();
            });
        }

        private Reply Use(JObject request, long[] materialIDs, string raise, int step = 0)
        {
            return AccessToken.Serve(state, request, user =>
            {
                long requestID = (long)request["RequestCardObjectID"];
                var card = Card(user, requestID);
                var materials = materialIDs.Select(id => Card(user, id)).ToArray();
                if (card == null || materials.Contains(null) || materialIDs.Contains(requestID))
                {
                    return Reply.Fail(Codes.NoData);
                }
                foreach (var material in materials)
                {
                    material.Remove();
                }
                card[raise] = (int)card[raise] + materials.Length;
                if (step > 0)
                {
                    user["TutorialStep"] = step;
                }
                return Reply.Ok(new JObject { { "card", card } });
            });
        }
    }
}
