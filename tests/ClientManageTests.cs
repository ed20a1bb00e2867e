using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ClientManageTests : IDisposable
    {
        private readonly StandInServer server = Host.StartServer();
        private readonly GameObject tool = new GameObject("ClientManage");
        private readonly List<string> logs = new List<string>();

        public ClientManageTests()
        {
            // The handler is subscribed before the component is added, so messages from the tool's
            // first frames are caught as well.
            Application.logMessageReceived += Logged;
            tool.AddComponent<ClientManage>();
            Host.Frames();
        }

        public void Dispose()
        {
            Application.logMessageReceived -= Logged;
            UnityEngine.Object.Destroy(tool);
            server.Dispose();
        }

        private void Logged(string condition, string stackTrace, LogType type)
        {
            logs.Add(condition);
        }

        private JToken Manage
        {
            // This is the server's live management state. Tests write to it before entering the
            // tool and read it after actions.
            get { return server.State["Manage"]; }
        }

        private void EnterLocal(int tab = 0)
        {
            Host.Press("Local");
            // Connecting is expected to fetch the maintenance state once, and the tab is selected
            // only after that answer.
            Answered("GetMaintenanceState", 1);
            Host.Select(tab);
        }

        private void Answered(string action, int count)
        {
            Host.Until(() => Sent(action) == count && !Host.Shows("Please Wait..."));
        }

        private int Sent(string action)
        {
            return server.Log.Count(line => line.Contains("/Manage/" + action + " "));
        }

        private static string Field(string label)
        {
            // A field's value is taken from the control drawn right after its caption. First
            // throws if the label is not on screen, which fails the test.
            return GUIPass.Controls.SkipWhile(c => c.Caption != label).Skip(1).First().Value;
        }

        private static void Pick(int toolbar, int entry)
        {
            // Toolbars are found by their position among the toolbars on screen, and the entry is
            // queued as text against that toolbar's control number. Two frames follow so the
            // choice is applied and the new screen drawn.
            GUIPass.Queue(GUIPass.Controls.Where(c => c.Kind == "Toolbar").ElementAt(toolbar).Number, entry.ToString());
            Host.Frames(2);
        }

        private static void Confirm(string button, string message)
        {
            Host.Press(button);
            Host.Press("YES");
            Done(message);
        }

        private static void Done(string message)
        {
            Host.Until(() => Host.Shows(message));
            Host.Press("OK");
        }

        private static string[] Cells()
        {
            return GUIPass.Controls.Where(c => c.Kind == "TextField").Select(c => c.Value).ToArray();
        }

        /// <summary>The user ids of the search result, in the order shown.</summary>
        private static string[] FoundIds()
        {
            var controls = GUIPass.Controls.ToList();
            // Each result row's 出力 button is drawn just before the control holding that row's user
            // id, so controls[Number + 1] is the id. This works only while Number equals the
            // control's index in the list.
            return controls.Where(c => c.Caption == "出力").Select(c => controls[c.Number + 1].Value).ToArray();
        }

        private void OpenCardMaster()
        {
            EnterLocal(3);
            // Refreshing master names for the typed version opens the card master. That is why one
            // GetMasterData request is awaited after the refresh message.
            Host.Type("Selected Version [in]", "2");
            Host.Press("Refresh Master Names");
            Done("リフレッシュが完了しました。");
            Answered("GetMasterData", 1);
        }

        [Fact]
        public void PicksAServerAndChangesIt()
        {
            Host.PicksAServerAndChangesIt(() => EnterLocal());
        }

        [Fact]
        public void MaintenanceShowsAndChangesTheServersState()
        {
            // This is set before connecting, so the first fetch already shows Maintenance.
            Manage["IsMaintenance"] = true;
            EnterLocal();
            Assert.Equal("Maintenance", Field("Now"));

            // Pressing NO must leave the state alone and send nothing. Only Confirm's YES sends
            // the change.
            Host.Type("Change State", "0");
            Host.Press("* Change Maintenance State");
            Host.Press("NO");
            Host.Frames(3);
            Assert.Equal(0, Sent("SetMaintenanceState"));

            Confirm("* Change Maintenance State", "メンテナンス解除が完了しました。");
            Assert.Equal("Running", Field("Now"));
            Assert.False((bool)Manage["IsMaintenance"]);
        }

        [Fact]
        public void ConvertAndImportReportDoneOrFailed()
        {
            EnterLocal(1);
            // Import before any convert fails. After a convert it succeeds and raises the server's
            // top master version to 3.
            Confirm("* (2) Import", "インポートに失敗しました。");
            Confirm("* (1) Convert", "コンバートが完了しました。");
            Confirm("* (2) Import", "インポートが完了しました。");
            Assert.Equal(3, (int)Manage["TopMasterVersion"]);

            ((JObject)Manage["MasterExcel"]).RemoveAll();
            Confirm("* (1) Convert", "コンバートに失敗しました。");
        }

        [Fact]
        public void ChangeMasterVersionToATypedNumber()
        {
            EnterLocal(2);
            Host.Press("Refresh Master Version");
            Done("リフレッシュが完了しました。");
            // The field shows the current version and the top version separated by " / ".
            Assert.Equal("1 / 2", Field("Now Version / Top Version"));

            // A non-number fails validation on the press, so no ChangeMasterVersion request goes
            // out.
            Host.Type("Update Version [in]", "two");
            Host.Press("*Change Master Version");
            Assert.True(Host.Shows("不適切な文字列が含まれています。\n\n-> Update Version"));
            Host.Press("OK");
            Assert.Equal(0, Sent("ChangeMasterVersion"));

            Host.Type("Update Version [in]", "2");
            Confirm("*Change Master Version", "マスタバージョンの更新が完了しました。");
            Assert.Equal("2 / 2", Field("Now Version / Top Version"));
            Assert.Equal(2, (int)Manage["NowMasterVersion"]);
        }

        [Fact]
        public void MasterCheckListsTablesAndPagesTheirRows()
        {
            OpenCardMaster();
            Assert.True(Host.Shows("*CardMaster | EventMaster | MusicMaster"));
            // A page is four caption cells followed by four cells for each of 50 rows: 4 + 4 × 50
            // = 204. The fifth cell is the first row's code, 1.
            Assert.Equal(new[] { "code", "group", "name", "rarity", "1" }, Cells().Take(5));
            Assert.Equal(4 + 4 * 50, Cells().Length);

            // Toolbar 2 is the page bar. Its second entry fetches again, and that page starts at
            // row 51.
            Pick(2, 1);
            Answered("GetMasterData", 2);
            Assert.Equal("51", Cells()[4]);

            // Choosing table 1 brings the no-data message.
            Host.Type("Target Table", "1");
            Done("データがありません。");

            // With an invalid version typed, switching table fails validation before anything is
            // sent. The count stays at 3 requests: the first open, the page change and table 1.
            Host.Type("Selected Version [in]", "two");
            Host.Type("Target Table", "2");
            Assert.True(Host.Shows("不適切な文字列が含まれています。\n\n-> Selected Version"), Host.Screen);
            Host.Press("OK");
            Assert.True(Host.Shows("Refresh Master Names"));
            Assert.Equal(3, Sent("GetMasterData"));
        }

        [Theory]
        [InlineData(50, "*1")]
        [InlineData(51, "*1 | 2")]
        [InlineData(101, "*1 | 2 | 3")]
        public void PageCountFollowsDataCount(int rows, string pages)
        {
            // The rows of Masters[1]'s CardMaster are replaced with codes 1 up to the given count.
            // At 50 rows per page, 50 rows give one page, 51 give two and 101 give three.
            Manage["Masters"][1]["Tables"]["CardMaster"] = new JArray(Enumerable.Range(1, rows).Select(i => new JObject { { "code", i } }));
            OpenCardMaster();
            Assert.Equal(pages, GUIPass.Controls.Where(c => c.Kind == "Toolbar").ElementAt(2).Caption);
        }

        [Fact]
        public void AddItemGivesTheUserTheChosenItem()
        {
            EnterLocal(4);
            Host.Type("User Name [in]", "ren");
            Host.Type("Subject [in]", "Gift");
            Host.Type("Item", "2");
            Host.Type("Quantity [in]", "5");
            // The gift is expected in the messages of the user at index 1. Picking item entry 2 is
            // expected to store ItemType 3.
            Confirm("*Add Item", "ren\n\nへのアイテム付与が完了しました。");
            var message = server.State["Users"][1]["Messages"].Single();
            Assert.Equal(new object[] { "Gift", 3, 5 }, new object[] { (string)message["Subject"], (int)message["ItemType"], (int)message["Quantity"] });

            // A non-numeric quantity fails validation on the press itself, before any YES step.
            Host.Type("Quantity [in]", "five");
            Host.Press("*Add Item");
            Assert.True(Host.Shows("不適切な文字列が含まれています。\n\n-> Quantity"));
        }

        [Theory]
        [InlineData(false, "nobody\n\nは存在しないユーザです。")]
        [InlineData(true, "nobody\n\nへのアイテム付与に失敗しました。")]
        public void FailedGiftSaysWhy(bool stopServer, string message)
        {
            EnterLocal(4);
            Host.Type("User Name [in]", "nobody");
            // With the server running, it answers that the user does not exist. With the server
            // stopped, the tool shows the generic gift failure. In both cases no user receives a
            // message.
            if (stopServer)
            {
                server.Dispose();
            }
            Confirm("*Add Item", message);
            Assert.All(server.State["Users"], user => Assert.Empty(user["Messages"]));
        }

        [Theory]
        [InlineData(0, "UserId [in]", "1002", "1002")]
        [InlineData(1, "Nickname [in]", "a", "1003|1001|1004")]
        [InlineData(2, "EmailAddress [in]", "example.com", "1003|1002|1001")]
        public void SearchUserFindsNewestFirst(int category, string label, string text, string ids)
        {
            EnterLocal(5);
            Pick(1, category);
            Host.Type(label, text);
            Host.Press("*Search User");
            Answered("SearchUser", 1);
            Assert.Equal(ids, String.Join("|", FoundIds()));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void EmptySearchFieldAsksForACondition(int category)
        {
            var labels = new[] { "UserId [in]", "Nickname [in]", "EmailAddress [in]" };
            EnterLocal(5);
            // Text is first typed into another category's field, so the test checks that only the
            // chosen category's field counts as a condition.
            Pick(1, (category + 1) % 3);
            Host.Type(labels[(category + 1) % 3], "mika");
            Pick(1, category);
            Host.Press("*Search User");
            Assert.True(Host.Shows("検索条件を入力してください。"));
            Assert.Equal(0, Sent("SearchUser"));
        }

        [Fact]
        public void OutputExportsTheUsersInfoAfterYes()
        {
            EnterLocal(5);
            Host.Type("Nickname [in]", "sora");
            Host.Press("*Search User");
            Answered("SearchUser", 1);
            Host.Press("出力");
            Assert.True(Host.Shows("ID : 1003 のユーザ情報をExcel出力しますか？"));
            Host.Press("YES");
            Host.Until(() => Host.Shows("Excel出力に成功しました。"));
            // The server records the export under the id of the user that was found.
            Assert.Equal(1003, (long)Manage["UserInfoExports"].Single()["UserId"]);
        }

        [Fact]
        public void ServerWorkerButtonsSendAndLogSuccess()
        {
            EnterLocal(6);
            Host.Type("Target User's Nickname", "mika");
            Host.Type("Add IP Address", "192.0.2.10");
            // The button list is copied once, because every press redraws the screen and replaces
            // the controls being walked.
            foreach (var button in GUIPass.Controls.Where(c => c.Kind == "Button" && c.Caption.StartsWith("Manage.")).ToArray())
            {
                Host.Press(button.Caption);
            }
            // The test waits until six log lines end in SUCCESS.
            Host.Until(() => logs.Count(line => line.EndsWith(" SUCCESS")) == 6);

            // The effects of the worker buttons are checked in the server's Manage state.
            Assert.Equal(4, ((JObject)Manage["ShardMap"]).Count);
            Assert.Equal(new[] { 7, 294 }, Manage["WorldRecords"].Select(r => (int)r["MusicCode"]).OrderBy(code => code));
            Assert.Equal(5, Manage["MissionRecords"].Count(r => (int)r["UserObjectID"] == 1001));
            Assert.Equal("192.0.2.10", (string)Manage["MaintenanceIgnoreIPAddresses"].Single());

            // After the workers have run, a nickname search is expected to show a row containing
            // "sample".
            Host.Select(5);
            Host.Type("Nickname [in]", "SampleUser");
            Host.Press("*Search User");
            Answered("SearchUser", 1);
            Assert.Contains("sample", Cells());
        }
    }
}
