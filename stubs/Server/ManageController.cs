// The management actions of the admin tool, over the "Manage" section and the "Users" of data.json.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public sealed class ManageController
    {
        private readonly JObject state;
        private readonly JObject manage;

        public ManageController(JObject state)
        {
            this.state = state;
            manage = (JObject)state["Manage"];
        }

        public Reply GetMaintenanceState(JObject request)
        {
            return Reply.Ok(new JObject { { "IsMaintenance", manage["IsMaintenance"] } });
        }

        public Reply SetMaintenanceState(JObject request)
        {
            manage["IsMaintenance"] = (bool)request["IsMaintenance"];
            return Reply.Ok();
        }

        /// <summary>Converts the master Excel files placed in the storage; the import takes what was converted.</summary>
        public Reply ConvertMasterDataFromExcel(JObject request)
        {
            var excel = (JObject)manage["MasterExcel"];
            if (excel.Count == 0)
            {
                return Reply.Fail(Codes.NoData);
            }
            manage["ConvertedMasters"] = excel.DeepClone();
            return Reply.Ok();
        }

        /// <summary>Imports the converted masters as a new top version.</summary>
        public Reply ImportMasterData(JObject request)
        {
            var converted = manage["ConvertedMasters"] as JObject;
            if (converted == null)
            {
                return Reply.Fail(Codes.NoData);
            }
            long version = (long)manage["TopMasterVersion"] + 1;
            ((JArray)manage["Masters"]).Add(new JObject { { "Version", version }, { "Tables", converted } });
            manage["TopMasterVersion"] = version;
            manage["ConvertedMasters"] = null;
            return Reply.Ok();
        }

        public Reply GetMasterVersion(JObject request)
        {
            return Reply.Ok(new JObject { { "NowMasterVersion", manage["NowMasterVersion"] }, { "TopMasterVersion", manage["TopMasterVersion"] } });
        }

        public Reply ChangeMasterVersion(JObject request)
        {
            if (Tables(request) == null)
            {
                return Reply.Fail(Codes.NoData);
            }
            manage["NowMasterVersion"] = request["MasterVersion"];
            return Reply.Ok(new JObject { { "UpdateMasterVersion", manage["NowMasterVersion"] } });
        }

        public Reply GetAllMasterNames(JObject request)
        {
            var tables = Tables(request);
            if (tables == null)
            {
                return Reply.Fail(Codes.NoData);
            }
            return Reply.Ok(new JObject { { "MasterNames", new JArray(tables.Properties().Select(table => new JObject { { "MasterName", table.Name } })) } });
        }

        /// <summary>The page of the table's rows (by code) from Offset, Count rows long, and the number of rows in the table.</summary>
        public Reply GetMasterData(JObject request)
        {
            var rows = (Tables(request)?[(string)request["MasterName"]] ?? new JArray()).Cast<JObject>().ToArray();
            var page = rows.OrderBy(row => (long)row["code"]).Skip((int)request["Offset"]).Take((int)request["Count"]);
            return Reply.Ok(new JObject
            {
                { "MasterDatas", new JArray(page.Select(row => new JObject { { "Context", row.ToString(Formatting.None) } })) },
                { "DataCount", rows.Length },
            });
        }

        /// <summary>Puts a gift in the user's messages, new until the user lists them.</summary>
        public Reply AddItemMessage(JObject request)
        {
            var user = User(u => (string)u["Nickname"] == (string)request["UserName"]);
            if (user == null)
            {
                return Reply.Fail(Codes.UnknownUser);
            }
            long id = state["Users"].SelectMany(u => u["Messages"]).Select(m => (long)m["objectID"]).DefaultIfEmpty(0).Max() + 1;
            ((JArray)user["Messages"]).Add(new JObject
            {
                { "objectID", id },
                { "Subject", request["Subject"] },
                { "Description", request["Description"] },
                { "ItemType", (int)request["ItemType"] },
                { "Quantity", (int)request["Quantity"] },
                { "SendDate", DateTime.Now },
            });
            user["NewMessage"] = true;
            return Reply.Ok();
        }

        /// <summary>Finds users by id, or by a part of the nickname or e-mail address; empty conditions are not used.</summary>
        public Reply SearchUser(JObject request)
        {
            string id = (string)request["UserId"], name = (string)request["UserName"], email = (string)request["EmailAddress"];
            var found = state["Users"].Cast<JObject>().Where(u =>
                (id != "" && u["UserObjectID"].ToString() == id) ||
                (name != "" && ((string)u["Nickname"]).Contains(name)) ||
                (email != "" && ((string)u["EmailAddress"]).Contains(email)));
            return Reply.Ok(new JObject
            {
                { "GetUserInfo", new JArray(found.Select(u => new JObject
                    {
                        { "UserIdStr", u["UserObjectID"].ToString() },
                        { "UserName", u["Nickname"] },
                        { "EmailAddress", u["EmailAddress"] },
                        { "AccountPassword", u["AccountPassword"] },
                        { "UpdateDateStr", ((DateTime)u["UpdateDate"]).ToString("yyyy/MM/dd HH:mm:ss") },
                    })) }
            });
        }

        public Reply CreateUserInfoExcel(JObject request)
        {
            if (User(u => (long)u["UserObjectID"] == (long)request["UserId"]) == null)
            {
                return Reply.Fail(Codes.UnknownUser);
            }
            ((JArray)manage["UserInfoExports"]).Add(new JObject { { "UserId", request["UserId"] }, { "ExportDate", DateTime.Now } });
            return Reply.Ok();
        }

        /// <summary>Spreads the users over the shards by their id.</summary>
        public Reply RegisterInitialShardMap(JObject request)
        {
            long shards = (long)manage["ShardCount"];
            manage["ShardMap"] = new JObject(state["Users"].Select(u => new JProperty(u["UserObjectID"].ToString(), (long)u["UserObjectID"] % shards)));
            return Reply.Ok();
        }

        public Reply CreateDummyWorldRecord(JObject request)
        {
            ((JArray)manage["WorldRecords"]).Add(new JObject { { "MusicCode", (int)request["MusicCode"] }, { "Nickname", "dummy" }, { "Score", 0 } });
            return Reply.Ok();
        }

        /// <summary>Gives the user a record of every mission it has none of.</summary>
        public Reply CreateAllMissionRecord(JObject request)
        {
            var user = User(u => (string)u["Nickname"] == (string)request["UserName"]);
            if (user == null)
            {
                return Reply.Fail(Codes.UnknownUser);
            }
            var records = (JArray)manage["MissionRecords"];
            var missing = manage["Missions"].Where(mission => !records.Any(r => r["UserObjectID"].Equals(user["UserObjectID"]) && r["MissionCode"].Equals(mission))).ToArray();
            foreach (var mission in missing)
            {
                records.Add(new JObject { { "UserObjectID", user["UserObjectID"] }, { "MissionCode", mission }, { "Progress", 0 } });
            }
            return Reply.Ok();
        }

        public Reply SetMaintenanceIgnoreIPAddress(JObject request)
        {
            var addresses = (JArray)manage["MaintenanceIgnoreIPAddresses"];
            if (!addresses.Any(address => (string)address == (string)request["IPAddress"]))
            {
                addresses.Add(request["IPAddress"]);
            }
            return Reply.Ok();
        }

        public Reply ResetPassword(JObject request)
        {
            var user = User(u => (string)u["EmailAddress"] == (string)request["EmailAddress"] && (string)u["Nickname"] == (string)request["UserName"]);
            if (user == null)
            {
                return Reply.Fail(Codes.UnknownUser);
            }
            user["AccountPassword"] = request["Password"];
            user["UpdateDate"] = DateTime.Now;
            return Reply.Ok();
        }

        private JObject Tables(JObject request)
        {
            var master = manage["Masters"].FirstOrDefault(m => (int)m["Version"] == (int)request["MasterVersion"]);
            return master == null ? null : (JObject)master["Tables"];
        }

        private JObject User(Func<JObject, bool> match)
        {
            return state["Users"].Cast<JObject>().FirstOrDefault(match);
        }
    }
}
