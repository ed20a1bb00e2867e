using System;
using System.IO;
using System.Linq;
using Ext.Unity3D.Cdn;
using Server;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ClientKPITests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so the server is already started when the
        /// tool is added.
        /// </summary>
        private readonly StandInServer server = Host.StartServer();
        private readonly GameObject tool = new GameObject("ClientKPI");

        public ClientKPITests()
        {
            tool.AddComponent<ClientKPI>();
            // Frames run once the component is added, before any test presses a control.
            Host.Frames();
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(tool);
            server.Dispose();
        }

        private void EnterLocal()
        {
            // Entering Local is expected to fetch the first tab's report, so the helper waits for
            // exactly one GetIUU request.
            Host.Press("Local");
            Answered("GetIUU", 1);
        }

        private void Answered(string action, int count)
        {
            // A matching count alone could return while the wait screen is still up, so the helper
            // also waits until that screen is gone.
            Host.Until(() => Sent(action) == count && !Host.Shows("Please Wait..."));
        }

        private int Sent(string action)
        {
            // The trailing space stops a longer action from being counted under a shorter one that
            // is its prefix: a request to /KPI/GetDAUx would not count as GetDAU.
            return server.Log.Count(line => line.Contains("/KPI/" + action + " "));
        }

        [Fact]
        public void PicksAServerAndChangesIt()
        {
            Host.PicksAServerAndChangesIt(() => EnterLocal());
        }

        [Theory]
        [InlineData(0, "GetIUU", "日付|当日IUU|iOS|Android|0時|1時", "2026/11/01", null)]
        [InlineData(1, "GetDAU", "日付|当日DAU|iOS|Android|0時|1時", "2026/11/01", null)]
        [InlineData(2, "GetPurchaseUU", "日付|当日UU|iOS|Android|0時|1時", "2026/11/01", null)]
        [InlineData(3, "GetDailySales", "日付|累計IUU|当日IUU|DAU|売り上げ|売り上げ(iOS)", "2026/11/01", "2026年11月 総売り上げ")]
        [InlineData(4, "GetMonthlySales", "年月|累計IUU|当日IUU|MAU|売り上げ|売り上げ(iOS)", "2026/09", "2026年 総売り上げ")]
        [InlineData(5, "GetMusicInfo", "楽曲コード|楽曲名|グループコード|グループ名|ダウンロード数|総プレイ回数", "101", null)]
        public void EachReportTabFetchesAndShowsItsTable(int tab, string action, string captions, string firstCell, string totalLabel)
        {
            // Selecting a tab sends the report request once and Get Data sends it again, hence the
            // counts 1 and then 2.
            EnterLocal();
            Host.Select(tab);
            Answered(action, 1);

            Host.Type("Target Year [in]", "2026");
            // Tab 4, the monthly sales report, has no month field.
            if (tab != 4)
            {
                Host.Type("Target Month [in]", "11");
            }
            Host.Press("*Get Data");
            Answered(action, 2);

            // Both table captions and table cells are TextFields, collected here in the order they
            // are drawn.
            var cells = GUIPass.Controls.Where(c => c.Kind == "TextField").Select(c => c.Value).ToList();
            if (totalLabel != null)
            {
                Assert.True(Host.Shows(totalLabel));
                // The expected total is the sum of 04_Sales over the server's rows for the typed
                // year, and also for the typed month except on tab 4. Substring(3) drops "Get", so
                // GetDailySales reads State["KPI"]["DailySales"].
                var rows = server.State["KPI"][action.Substring(3)].Where(r => (int)r["Year"] == 2026 && (tab == 4 || (int)r["Month"] == 11));
                Assert.Equal(rows.Sum(r => (long)r["Context"]["04_Sales"]).ToString(), cells[0]);
                // With the total removed, the first six cells are the caption row.
                cells.RemoveAt(0);
            }
            Assert.Equal(captions, String.Join("|", cells.Take(6)));
            Assert.Contains(firstCell, cells);
        }

        [Theory]
        [InlineData(0, "GetIUU", "11")]
        [InlineData(1, "GetDAU", "11")]
        [InlineData(2, "GetPurchaseUU", "11")]
        [InlineData(3, "GetDailySales", "11")]
        [InlineData(4, "GetMonthlySales", null)]
        [InlineData(5, "GetMusicInfo", "11")]
        public void OutputExcelReportsTheServersAnswer(int tab, string fetch, string month)
        {
            EnterLocal();
            Host.Select(tab);
            Answered(fetch, 1);
            Host.Type("Target Year [in]", "2026");
            if (month != null)
            {
                Host.Type("Target Month [in]", month);
            }
            Host.Press("*Output Excel");
            // The first output is expected to succeed. The second uses another year and is
            // expected to end in the failure message.
            Host.Until(() => Host.Shows("Excel出力に成功しました。"));
            Host.Press("OK");

            Host.Type("Target Year [in]", "2020");
            Host.Press("*Output Excel");
            Host.Until(() => Host.Shows("Excel出力に失敗しました。"));
        }

        [Theory]
        [InlineData("IUU集計", "SumIUU")]
        [InlineData("DAU集計", "SumDAU")]
        [InlineData("課金UU集計", "SumPurchaseUU")]
        [InlineData("日別売り上げ集計", "SumDailySales")]
        [InlineData("月別売り上げ集計", "SumMonthlySales")]
        [InlineData("楽曲関連集計", "SumMusicInfo")]
        public void AggregationRunsAfterYesOnly(string button, string action)
        {
            EnterLocal();
            Host.Select(6);
            Host.Type("Target Year [in]", "2026");
            Host.Type("Target Month [in]", "11");
            Host.Type("Target Day [in]", "30");

            Host.Press(button);
            // Controls[1] is the confirmation text, expected to start with the typed year and
            // month.
            Assert.StartsWith("2026/11", GUIPass.Controls[1].Caption);
            // Pressing NO must send nothing. Three frames give any request time to reach the log
            // before the count is checked.
            Host.Press("NO");
            Host.Frames(3);
            Assert.Equal(0, Sent(action));

            Host.Press(button);
            Host.Press("YES");
            Host.Until(() => Host.Shows("成功しました。"));
            Host.Press("OK");

            // A year of 9999 passes the tool's own checks and is sent, and the server fails it.
            // That makes two requests in all: the successful one and this failed one.
            Host.Type("Target Year [in]", "9999");
            Host.Press(button);
            Host.Press("YES");
            Host.Until(() => Host.Shows("失敗しました。"));
            Assert.Equal(2, Sent(action));
        }

        [Theory]
        [InlineData("x", "11", "30", "不適切な文字列が含まれています。\n\n-> Target Year")]
        [InlineData("2026", "x", "30", "不適切な文字列が含まれています。\n\n-> Target Month")]
        [InlineData("2026", "11", "x", "不適切な文字列が含まれています。\n\n-> Target Day")]
        [InlineData("0", "11", "30", "値の範囲を超えています。\n\n-> Target Year")]
        [InlineData("2026", "13", "30", "値の範囲を超えています。\n\n-> Target Month")]
        [InlineData("2026", "11", "32", "値の範囲を超えています。\n\n-> Target Day")]
        [InlineData("2026", "2", "30", "存在しない日付です")]
        public void BadDatesShowTheirMessageAndSendNothing(string year, string month, string day, string message)
        {
            EnterLocal();
            Host.Select(6);
            Host.Type("Target Year [in]", year);
            Host.Type("Target Month [in]", month);
            Host.Type("Target Day [in]", day);
            Host.Press("IUU集計");

            // Host.Screen is passed as the assert's message, so a failure prints what was on
            // screen.
            Assert.True(Host.Shows(message), Host.Screen);
            Host.Press("OK");
            // After OK the aggregation screen is back and no SumIUU request has gone out.
            Assert.True(Host.Shows("IUU集計"));
            Assert.Equal(0, Sent("SumIUU"));
        }

        [Fact]
        public void FetchFromAStoppedServerEndsInTheFailureMessage()
        {
            // The server is stopped before entering Local, so the first fetch fails.
            server.Dispose();
            Host.Press("Local");
            Host.Until(() => Host.Shows("データ取得に失敗しました。"));
            Host.Press("OK");
            // After the failure message is dismissed, the tool is expected to be back on the
            // report screen rather than stuck on an error, and Change Server still leads to server
            // selection.
            Host.Frames(20);
            Assert.True(Host.Shows("*Get Data"), Host.Screen);
            Host.Press("Change Server");
            Assert.True(Host.Shows("Select Server"));
        }

        [Fact]
        public void UninstallNeedsBothInspectorFlags()
        {
            var script = tool.GetComponent<ClientKPI>();
            // The file under InstallRoot and the PlayerPrefs key are what uninstall is expected to
            // remove.
            string asset = Path.Combine(WWWFile.InstallRoot, "image.png");
            Directory.CreateDirectory(WWWFile.InstallRoot);
            File.WriteAllText(asset, "x");
            PlayerPrefs.SetInt("volume", 3);

            script.DoUninstall = true;
            // SendMessage calls OnDrawGizmos by name. With only one flag set, whichever it is,
            // nothing may be removed.
            tool.SendMessage("OnDrawGizmos");
            script.DoUninstall = false;
            script.DoUninstallSafeButton = true;
            tool.SendMessage("OnDrawGizmos");
            Assert.True(File.Exists(asset) && PlayerPrefs.HasKey("volume"));

            // Only with both flags set are the file and the key deleted.
            script.DoUninstall = script.DoUninstallSafeButton = true;
            tool.SendMessage("OnDrawGizmos");
            Assert.False(File.Exists(asset) || PlayerPrefs.HasKey("volume"));
        }
    }
}
