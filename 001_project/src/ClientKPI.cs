/*
 * Draws an IMGUI admin screen that fetches KPI tables from a chosen server, exports them to Excel
 * and starts server-side aggregation runs. NowStep decides which single screen OnGUI draws.
 * Picking a server sets Client.endpoint and resets every tab's inputs and results. Each tab
 * request first switches to Wait, and its callback leaves Wait either by storing parsed rows and
 * returning to UseKPI or by opening the check-message screen, whose button delegates set the next
 * step. Native bridges opened in Awake and Start are closed in OnDestroy, and an editor gizmo hook
 * can wipe local data when two Inspector flags are both set.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using com.quaretra.project.client;
using com.quaretra.project.client.command;
using System.Security.Policy;
using System.Security.Cryptography;
using com.quaretra.project.app.control;

/// <summary>
/// All state lives on the instance except the server table and the layout constants, so the
/// component must sit on an active GameObject for Unity to drive Awake, Start, Update, OnGUI and
/// OnDestroy.
/// </summary>
public class ClientKPI : MonoBehaviour
{
    /// <summary>
    /// Screen state for OnGUI, which draws only the screen named by NowStep on each pass. Wait has
    /// no buttons of its own, so only a network callback can move the tool off it.
    /// </summary>
    private enum KPISteps
    {
        /// <summary>
        /// Initial screen, and the one Change Server returns to; no requests are made while it is
        /// shown.
        /// </summary>
        SelectServer,
        UseKPI,
        /// <summary>
        /// Set at the start of every get, create and sum call, which also stops the auto-fetch in a
        /// tab from sending a second request while the first is still pending.
        /// </summary>
        Wait,
        /// <summary>
        /// Entered only through setCheckMessage; left only when a button delegate sets another
        /// step.
        /// </summary>
        DisplayCheckMessage
    }

    /// <summary>
    /// Chooses which label and width tables drawDataArea reads: Hourly serves the IUU, DAU and
    /// PurchaseUU tabs, Sales serves the daily and monthly sales tabs, and MusicInfo serves the
    /// music tab.
    /// </summary>
    private enum SumCategory
    {
        Hourly,
        Sales,
        MusicInfo
    }

    /// <summary>
    /// Action run when a check-screen button is pressed. drawCheckMessage never changes NowStep
    /// itself, so every delegate given to setCheckMessage has to set the next step or the screen
    /// stays put.
    /// </summary>
    private delegate void CheckDelegate();

    /// <summary>
    /// One button is drawn per entry, in list order, on the select screen. The string becomes
    /// Client.endpoint once that entry is chosen, and the Real entry must pass a confirmation
    /// first.
    /// </summary>
    private static List<KeyValuePair<VersionControl.SERVER_TYPE, string>> KPIServerUrls = new List<KeyValuePair<VersionControl.SERVER_TYPE, string>>()
    {
        new KeyValuePair<VersionControl.SERVER_TYPE, string>(VersionControl.SERVER_TYPE.Local,"http://localhost:52580/api"),
        new KeyValuePair<VersionControl.SERVER_TYPE, string>(VersionControl.SERVER_TYPE.Dev,"https://dev-manage.example/api"),
        new KeyValuePair<VersionControl.SERVER_TYPE, string>(VersionControl.SERVER_TYPE.Qa,"https://qa-manage.example/api"),
        new KeyValuePair<VersionControl.SERVER_TYPE, string>(VersionControl.SERVER_TYPE.Deploy,"https://deploy-manage.example/api"),
        new KeyValuePair<VersionControl.SERVER_TYPE, string>(VersionControl.SERVER_TYPE.Real,"https://real-manage.example/api")
    };

    /// <summary>
    /// Shown in the UseKPI header next to the endpoint, and reset to Local when Change Server is
    /// pressed.
    /// </summary>
    private VersionControl.SERVER_TYPE SelectedServer = VersionControl.SERVER_TYPE.Local;

    /// <summary>
    /// Shared by the server buttons and Change Server so they keep at least this size when the
    /// window is narrow.
    /// </summary>
    private static readonly GUILayoutOption[] ButtonOptions = new GUILayoutOption[] { GUILayout.MinWidth(200f), GUILayout.MinHeight(20f) };
    /// <summary>
    /// Toolbar captions, whose indexes 0 to 6 are what drawUseKPI's switch maps to the draw
    /// methods. Reordering or inserting an entry means changing that switch as well, or tabs will
    /// open the wrong table.
    /// </summary>
    private static readonly string[] KPICategory = new string[] { "IUU", "DAU", "課金UU", "日別売り上げ", "月別売り上げ", "楽曲情報", "集計" };

    /// <summary>
    /// Starts on server selection, so no request is sent before an endpoint has been set.
    /// </summary>
    private KPISteps NowStep = KPISteps.SelectServer;
    /// <summary>
    /// Kept across server changes, so the same tab is open again after a new server is picked.
    /// </summary>
    private int ToolbarSelectIndex = 0;

    /// <summary>
    /// Built on the first OnGUI pass rather than in Awake, because Unity only allows GUI.skin to be
    /// read from inside OnGUI.
    /// </summary>
    private GUIStyle rightLabelStyle { get; set; }

    /// <summary>
    /// The check-message fields are written together by setCheckMessage and read by
    /// drawCheckMessage; after a button fires, its label and delegate are set to null, which hides
    /// that button.
    /// </summary>
    private string CheckTitle { get; set; }
    private string CheckMessage { get; set; }
    private string CheckYesLabel { get; set; }
    private string CheckNoLabel { get; set; }
    private CheckDelegate CheckYesDelegate { get; set; }
    private CheckDelegate CheckNoDelegate { get; set; }

    /// <summary>
    /// Inputs are kept as strings so a text area can hold a half-typed value between passes. A null
    /// result means nothing has been loaded yet, and drawing the tab then starts a fetch on its
    /// own.
    /// </summary>
    private string GetIUUTargetYear { get; set; }
    private string GetIUUTargetMonth { get; set; }
    private List<Hashtable> GetIUUResult { get; set; }
    /// <summary>
    /// Scroll offset of the result table, fed back into BeginScrollView on each pass so the
    /// position survives redraws.
    /// </summary>
    private Vector2 GetIUUDataScrollVec { get; set; }

    private string GetDAUTargetYear { get; set; }
    private string GetDAUTargetMonth { get; set; }
    private List<Hashtable> GetDAUResult { get; set; }
    private Vector2 GetDAUDataScrollVec { get; set; }

    private string GetPurchaseUUTargetYear { get; set; }
    private string GetPurchaseUUTargetMonth { get; set; }
    private List<Hashtable> GetPurchaseUUResult { get; set; }
    private Vector2 GetPurchaseUUDataScrollVec { get; set; }

    private string GetDailySalesTargetYear { get; set; }
    private string GetDailySalesTargetMonth { get; set; }
    private List<Hashtable> GetDailySalesResult { get; set; }
    private Vector2 GetDailySalesDataScrollVec { get; set; }
    /// <summary>
    /// Set only by a successful fetch, together with its label, and shown above the sales table.
    /// </summary>
    private string GetDailySalesTotalSales { get; set; }
    private string GetDailySalesTotalSalesLabel { get; set; }

    /// <summary>
    /// Monthly sales take only a year, so there is no month field here and its validation uses
    /// month 1.
    /// </summary>
    private string GetMonthlySalesTargetYear { get; set; }
    private List<Hashtable> GetMonthlySalesResult { get; set; }
    private Vector2 GetMonthlySalesDataScrollVec { get; set; }
    private string GetMonthlySalesTotalSales { get; set; }
    private string GetMonthlySalesTotalSalesLabel { get; set; }

    private string GetMusicInfoTargetYear { get; set; }
    private string GetMusicInfoTargetMonth { get; set; }
    private List<Hashtable> GetMusicInfoResult { get; set; }
    private Vector2 GetMusicInfoDataScrollVec { get; set; }

    /// <summary>
    /// The aggregation inputs include a day and default to yesterday, unlike the tab inputs, which
    /// default to today's year and month.
    /// </summary>
    private string SumTargetYear { get; set; }
    private string SumTargetMonth { get; set; }
    private string SumTargetDay { get; set; }

    /// <summary>
    /// Opens the native bridge before Start runs, so anything Start sets up can already use it;
    /// OnDestroy closes it last.
    /// </summary>
    void Awake()
    {
        SystemBridgeCS.Open();
        SSNative.Setup();
    }

    // Use this for initialization
    void Start () {
        // Opened once per component and closed first in OnDestroy; the argument values are passed
        // unchanged.
        SEQ.seq.seq_open(4, 4, 4);

        // 初期化
        Client.setManageFlag();

        // 例外ハンドリング（共通処理）
        Client.registExceptionHandler((Client.NetworkHandler handle) => {
            // A failed request is handed back to the callback it was sent with, so the code != 0
            // branch in each get, create and sum callback also handles network errors and leaves
            // the Wait screen. If a request has no callback, this handler does nothing with it.
            if (handle.request.callback != null) {
                handle.request.callback.Invoke(handle);
            }
        });
    }

    // Update is called once per frame
    void Update () {
        // Runs every frame whatever screen is open, so handler cleanup does not depend on the GUI
        // being drawn.
        Client.NetworkHandler.updateDispose();
    }

    /// <summary>
    /// Unity can call OnGUI several times per frame for layout and input events, so the draw
    /// methods must not start work on every pass; the tab fetches rely on NowStep changing to Wait
    /// to run only once.
    /// </summary>
    void OnGUI()
    {
        // A null check is enough here because the style is created once and then kept for the life
        // of the component.
        if (rightLabelStyle == null)
        {
            rightLabelStyle = new GUIStyle(GUI.skin.label);
            rightLabelStyle.alignment = TextAnchor.MiddleRight;
            rightLabelStyle.padding.right = 10;
            rightLabelStyle.normal.background = null;
            // A fixed width makes every right-aligned caption the same size, so the text areas
            // after them line up in one column.
            rightLabelStyle.fixedWidth = 200;
        }

        // Only one screen is drawn per pass; there is no default case, so a step value not listed
        // here draws nothing.
        switch (NowStep)
        {
            case KPISteps.SelectServer:
                drawSelectServer();
                break;
            case KPISteps.UseKPI:
                drawUseKPI();
                break;
            case KPISteps.Wait:
                drawWait();
                break;
            case KPISteps.DisplayCheckMessage:
                drawCheckMessage();
                break;
        }
    }

    /// <summary>
    /// Called after every server choice so that results loaded from one endpoint are never shown
    /// for another. Tab inputs take the current local year and month, and the aggregation date
    /// takes the day before; on the 1st of a month that gives the last day of the previous month,
    /// and on the 1st of January, the 31st of December of the previous year.
    /// </summary>
    private void clearKPIParameter()
    {
        DateTime nowDateTime = System.DateTime.Now;
        // Aggregation inputs default to the day before, which is why they use this value rather
        // than nowDateTime.
        DateTime sumDefaultDateTime = nowDateTime.AddDays(-1);

        // いろいろクリア

        this.CheckTitle = String.Empty;
        // Clearing the check fields means a stale message cannot appear if the check screen is
        // entered before setCheckMessage has filled it.
        this.CheckMessage = String.Empty;
        this.CheckYesLabel = String.Empty;
        this.CheckNoLabel = String.Empty;
        this.CheckYesDelegate = null;
        this.CheckNoDelegate = null;

        this.GetIUUTargetYear = nowDateTime.Year.ToString();
        this.GetIUUTargetMonth = nowDateTime.Month.ToString();
        // A null result makes whichever tab is drawn next fetch on its own from the new endpoint,
        // with the defaults set just above.
        this.GetIUUResult = null;
        this.GetIUUDataScrollVec = new Vector2();

        this.GetDAUTargetYear = nowDateTime.Year.ToString();
        this.GetDAUTargetMonth = nowDateTime.Month.ToString();
        this.GetDAUResult = null;
        this.GetDAUDataScrollVec = new Vector2();

        this.GetPurchaseUUTargetYear = nowDateTime.Year.ToString();
        this.GetPurchaseUUTargetMonth = nowDateTime.Month.ToString();
        this.GetPurchaseUUResult = null;
        this.GetPurchaseUUDataScrollVec = new Vector2();

        this.GetDailySalesTargetYear = nowDateTime.Year.ToString();
        this.GetDailySalesTargetMonth = nowDateTime.Month.ToString();
        this.GetDailySalesResult = null;
        this.GetDailySalesDataScrollVec = new Vector2();
        this.GetDailySalesTotalSales = String.Empty;
        this.GetDailySalesTotalSalesLabel = String.Empty;

        this.GetMonthlySalesTargetYear = nowDateTime.Year.ToString();
        this.GetMonthlySalesResult = null;
        this.GetMonthlySalesDataScrollVec = new Vector2();
        this.GetMonthlySalesTotalSales = String.Empty;
        this.GetMonthlySalesTotalSalesLabel = String.Empty;

        this.GetMusicInfoTargetYear = nowDateTime.Year.ToString();
        this.GetMusicInfoTargetMonth = nowDateTime.Month.ToString();
        this.GetMusicInfoResult = null;
        this.GetMusicInfoDataScrollVec = new Vector2();

        // The day field exists only for the aggregation buttons; the tab requests never send a
        // day.
        this.SumTargetYear = sumDefaultDateTime.Year.ToString();
        this.SumTargetMonth = sumDefaultDateTime.Month.ToString();
        this.SumTargetDay = sumDefaultDateTime.Day.ToString();
    }

    /// <summary>
    /// Each button switches the endpoint at once except Real, which first goes through a yes/no
    /// confirmation that repeats the same switching steps.
    /// </summary>
    private void drawSelectServer()
    {
        GUILayout.Label("Select Server");
        GUILayout.Space(10f);

        foreach (var kv in KPIServerUrls)
        {
            if (GUILayout.Button(kv.Key.ToString(), ButtonOptions))
            {
                // For Real nothing changes until YES is pressed; the current endpoint and step
                // stay as they are while the confirmation is shown.
                if (kv.Key == VersionControl.SERVER_TYPE.Real)
                {
                    setCheckMessage("サーバ選択", "本番環境にアクセスしようとしています。\n本当によろしいですか？", "YES",
                        new CheckDelegate(() =>
                        {
                            // Same three steps as the direct path below, run only when YES is
                            // pressed.
                            SelectedServer = kv.Key;

                            NowStep = KPISteps.UseKPI;
                            Client.endpoint = kv.Value;

                            // Resetting after the endpoint is set means the first auto-fetch on
                            // the UseKPI screen goes to the new server.
                            this.clearKPIParameter();
                        }), "NO",
                        new CheckDelegate(() =>
                        {
                            // Going back to selection leaves Client.endpoint and SelectedServer as
                            // they were before the click.
                            NowStep = KPISteps.SelectServer;
                        })
                    );
                    // Stops laying out the remaining server buttons, since NowStep already points
                    // at the confirmation screen.
                    return;
                }

                SelectedServer = kv.Key;

                NowStep = KPISteps.UseKPI;
                // Client.endpoint is where the request calls send to, so it has to be set before
                // the reset below lets a tab fetch.
                Client.endpoint = kv.Value;

                this.clearKPIParameter();
            }
        }
    }

    /// <summary>
    /// Shown while a request is pending; it is left only when the request's callback sets another
    /// step.
    /// </summary>
    private void drawWait()
    {
        GUILayout.BeginArea(new Rect(5, 5, Screen.width - 10, Screen.height - 10));
        GUILayout.Label("Please Wait...", rightLabelStyle);
        GUILayout.EndArea();
    }

    /// <summary>
    /// A button is drawn only when both its label and its delegate are set; the OK-only messages
    /// pass no No pair, so they show a single button.
    /// </summary>
    private void drawCheckMessage()
    {
        GUILayout.BeginArea(new Rect(5, 5, Screen.width - 10, Screen.height - 10));

        GUILayout.Label(String.Format("[{0}]", this.CheckTitle));
        GUILayout.Label(this.CheckMessage);

        GUILayout.BeginHorizontal();
        if (this.CheckYesLabel != null && this.CheckYesDelegate != null)
        {
            if (GUILayout.Button(this.CheckYesLabel))
            {
                // The delegate runs before the fields are cleared; clearing them afterwards hides
                // the button so it cannot fire a second time on this screen.
                this.CheckYesDelegate.Invoke();

                this.CheckYesLabel = null;
                this.CheckYesDelegate = null;
            }
        }
        if (this.CheckNoLabel != null && this.CheckNoDelegate != null)
        {
            if (GUILayout.Button(this.CheckNoLabel))
            {
                // The No delegates given in this class only change NowStep, mostly back to UseKPI
                // or to SelectServer.
                this.CheckNoDelegate.Invoke();

                this.CheckNoLabel = null;
                this.CheckNoDelegate = null;
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.EndArea();
    }

    /// <summary>
    /// Overwrites any message already shown and switches straight to the check screen, so the
    /// latest call wins. With the defaults left out no buttons are drawn and the screen cannot be
    /// left.
    /// </summary>
    private void setCheckMessage(string title, string message, string yesLabel = null, CheckDelegate yesDelegate = null, string noLabel = null, CheckDelegate noDelegate = null)
    {
        this.CheckTitle = title;
        this.CheckMessage = message;
        this.CheckYesLabel = yesLabel;
        this.CheckYesDelegate = yesDelegate;
        this.CheckNoLabel = noLabel;
        this.CheckNoDelegate = noDelegate;

        NowStep = KPISteps.DisplayCheckMessage;
    }

    /// <summary>
    /// Header, server switch, tab toolbar, then the body of the selected tab, all inside one area
    /// inset 5 pixels from each screen edge.
    /// </summary>
    private void drawUseKPI()
    {
        GUILayout.BeginArea(new Rect(5, 5, Screen.width - 10, Screen.height - 10));

        GUILayout.BeginHorizontal();
        GUILayout.Label("SELECTED SERVER", rightLabelStyle);
        // TextArea is used only to display the value; its return value is discarded, so edits
        // there change nothing.
        GUILayout.TextArea(SelectedServer.ToString());
        GUILayout.TextArea(Client.endpoint);
        GUILayout.EndHorizontal();
        // Changing server clears the endpoint but not the loaded results; those are reset by
        // clearKPIParameter only once the next server is picked.
        if (GUILayout.Button("Change Server", ButtonOptions))
        {
            SelectedServer = VersionControl.SERVER_TYPE.Local;

            NowStep = KPISteps.SelectServer;
            Client.endpoint = String.Empty;
        }
        GUILayout.Space(10f);

        // Toolbar returns the clicked index, or the one passed in, so assigning it back keeps the
        // selection.
        ToolbarSelectIndex = GUILayout.Toolbar(ToolbarSelectIndex, KPICategory);

        GUILayout.Space(20f);

        // Indexes match the order of KPICategory; index 6 is the aggregation form rather than a
        // data table.
        switch (ToolbarSelectIndex)
        {
            case 0:
                this.drawIUU();
                break;
            case 1:
                this.drawDAU();
                break;
            case 2:
                this.drawPurchaseUU();
                break;
            case 3:
                this.drawDailySales();
                break;
            case 4:
                this.drawMonthlySales();
                break;
            case 5:
                this.drawMusicInfo();
                break;
            case 6:
                this.drawSum();
                break;
        }

        GUILayout.EndArea();
    }

    /// <summary>
    /// The pattern here is shared by the other tabs: input rows, a Get Data button, an Output Excel
    /// button once data exists, then either the table or an automatic fetch.
    /// </summary>
    private void drawIUU()
    {
        // 入力部 

        GUILayout.Space(30f);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Year [in]", rightLabelStyle);
        // TextArea hands back the edited text each pass, and storing it back is what keeps the
        // user's typing.
        this.GetIUUTargetYear = GUILayout.TextArea(this.GetIUUTargetYear);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Month [in]", rightLabelStyle);
        this.GetIUUTargetMonth = GUILayout.TextArea(this.GetIUUTargetMonth);
        GUILayout.EndHorizontal();

        GUILayout.Space(10f);

        // The button is checked first, so isValidInputDate runs only on a click; on bad input it
        // opens its own message screen and returns false.
        if (GUILayout.Button("*Get Data") && this.isValidInputDate(this.GetIUUTargetYear, this.GetIUUTargetMonth))
        {
            this.getIUU();
        }

        if (this.GetIUUResult != null)
        {
            // The export uses whatever year and month are typed now, which may differ from the
            // month shown in the table if the fields were edited after fetching.
            if (GUILayout.Button("*Output Excel") && this.isValidInputDate(this.GetIUUTargetYear, this.GetIUUTargetMonth))
            {
                this.createIUUExcel();
            }
        }

        GUILayout.Space(10f);

        // 表示部

        if (this.GetIUUResult == null)
        {
            // With nothing loaded, the tab fetches by itself using the current inputs. getIUU
            // switches to Wait at once, so this runs once rather than on every OnGUI pass.
            this.getIUU();
        }
        else
        {
            // BeginScrollView returns the scroll offset after this pass's input, and it is stored
            // to survive the next redraw.
            GetIUUDataScrollVec = GUILayout.BeginScrollView(GetIUUDataScrollVec);
            drawDataAreaHourly(GetIUUResult);
            GUILayout.EndScrollView();
        }
    }

    /// <summary>
    /// Sends the year and month as ints and handles the answer in the callback. Each row in the
    /// reply carries a Context string holding JSON, which is parsed into a Hashtable per row; the
    /// rows are then sorted by their Date value.
    /// </summary>
    private void getIUU()
    {
        NowStep = KPISteps.Wait;

        KPI.getIUU((Client.NetworkHandler handle) =>
        {
            if (handle.code == 0)
            {
                // A success code is assumed to come with a result object that contains the list
                // key. If the key is missing, rows is null and the query throws inside the callback.
                var result = handle.response.result as JObject;
                var table = result.ToObject<Hashtable>();
                var rows = table["GetIUUList"] as JArray;
                // Three steps: convert the array to Hashtables, take each row's Context text and
                // parse it into its own Hashtable, then sort by Date so the table reads in date
                // order.
                this.GetIUUResult = rows.ToObject<List<Hashtable>>()
                    .Select(x => x["Context"].ToString())
                    .Select(x => JsonConvert.DeserializeObject<Hashtable>(x))
                    .OrderBy(x => x["Date"])
                    .ToList();

                // The step returns to UseKPI only after the result is stored, so the next pass
                // draws the table instead of fetching again.
                NowStep = KPISteps.UseKPI;
            }
            else
            {
                // Previous data is kept if there was any; otherwise an empty list is stored.
                // Either way the result is non-null, which stops the tab from fetching again each
                // pass, and an empty list draws no table.
                this.GetIUUResult = this.GetIUUResult ?? new List<Hashtable>();
                // The failure message replaces the Wait screen, and its OK button returns to the
                // tab.
                setCheckMessage("IUU集計データ", "データ取得に失敗しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
        }, Int32.Parse(this.GetIUUTargetYear), Int32.Parse(this.GetIUUTargetMonth));
    }

    /// <summary>
    /// The callback only reports success or failure with a message; nothing is stored locally and
    /// the displayed table is left as it is.
    /// </summary>
    private void createIUUExcel()
    {
        NowStep = KPISteps.Wait;

        KPI.createIUUExcel((Client.NetworkHandler handle) =>
        {
            if (handle.code == 0)
            {
                setCheckMessage("IUU集計データ", "Excel出力に成功しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
            else
            {
                setCheckMessage("IUU集計データ", "Excel出力に失敗しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
        }, Int32.Parse(this.GetIUUTargetYear), Int32.Parse(this.GetIUUTargetMonth));
    }

    /// <summary>
    /// Same flow as drawIUU, backed by the DAU fields and requests.
    /// </summary>
    private void drawDAU()
    {
        // 入力部 

        GUILayout.Space(30f);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Year [in]", rightLabelStyle);
        this.GetDAUTargetYear = GUILayout.TextArea(this.GetDAUTargetYear);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Month [in]", rightLabelStyle);
        this.GetDAUTargetMonth = GUILayout.TextArea(this.GetDAUTargetMonth);
        GUILayout.EndHorizontal();

        GUILayout.Space(10f);

        if (GUILayout.Button("*Get Data") && this.isValidInputDate(this.GetDAUTargetYear, this.GetDAUTargetMonth))
        {
            this.getDAU();
        }

        if (this.GetDAUResult != null)
        {
            if (GUILayout.Button("*Output Excel") && this.isValidInputDate(this.GetDAUTargetYear, this.GetDAUTargetMonth))
            {
                this.createDAUExcel();
            }
        }

        GUILayout.Space(10f);

        // 表示部

        if (this.GetDAUResult == null)
        {
            this.getDAU();
        }
        else
        {
            GetDAUDataScrollVec = GUILayout.BeginScrollView(GetDAUDataScrollVec);
            drawDataAreaHourly(GetDAUResult);
            GUILayout.EndScrollView();
        }
    }

    /// <summary>
    /// Same parsing as getIUU, reading the rows from the GetDAUList key of the result.
    /// </summary>
    private void getDAU()
    {
        NowStep = KPISteps.Wait;

        KPI.getDAU((Client.NetworkHandler handle) =>
        {
            if (handle.code == 0)
            {
                var result = handle.response.result as JObject;
                var table = result.ToObject<Hashtable>();
                var rows = table["GetDAUList"] as JArray;
                this.GetDAUResult = rows.ToObject<List<Hashtable>>()
                    .Select(x => x["Context"].ToString())
                    .Select(x => JsonConvert.DeserializeObject<Hashtable>(x))
                    .OrderBy(x => x["Date"])
                    .ToList();

                NowStep = KPISteps.UseKPI;
            }
            else
            {
                // A non-null result after a failure stops the automatic refetch.
                this.GetDAUResult = this.GetDAUResult ?? new List<Hashtable>();
                setCheckMessage("DAU集計データ", "データ取得に失敗しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
        }, Int32.Parse(this.GetDAUTargetYear), Int32.Parse(this.GetDAUTargetMonth));
    }

    /// <summary>
    /// Reports the outcome only; the DAU table already shown is not touched.
    /// </summary>
    private void createDAUExcel()
    {
        NowStep = KPISteps.Wait;

        KPI.createDAUExcel((Client.NetworkHandler handle) =>
        {
            if (handle.code == 0)
            {
                setCheckMessage("DAU集計データ", "Excel出力に成功しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
            else
            {
                setCheckMessage("DAU集計データ", "Excel出力に失敗しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
        }, Int32.Parse(this.GetDAUTargetYear), Int32.Parse(this.GetDAUTargetMonth));
    }

    /// <summary>
    /// Same flow as drawIUU, backed by the purchase-UU fields and requests.
    /// </summary>
    private void drawPurchaseUU()
    {
        // 入力部 

        GUILayout.Space(30f);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Year [in]", rightLabelStyle);
        this.GetPurchaseUUTargetYear = GUILayout.TextArea(this.GetPurchaseUUTargetYear);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Month [in]", rightLabelStyle);
        this.GetPurchaseUUTargetMonth = GUILayout.TextArea(this.GetPurchaseUUTargetMonth);
        GUILayout.EndHorizontal();

        GUILayout.Space(10f);

        if (GUILayout.Button("*Get Data") && this.isValidInputDate(this.GetPurchaseUUTargetYear, this.GetPurchaseUUTargetMonth))
        {
            this.getPurchaseUU();
        }

        if (this.GetPurchaseUUResult != null)
        {
            if (GUILayout.Button("*Output Excel") && this.isValidInputDate(this.GetPurchaseUUTargetYear, this.GetPurchaseUUTargetMonth))
            {
                this.createPurchaseUUExcel();
            }
        }

        GUILayout.Space(10f);

        // 表示部

        if (this.GetPurchaseUUResult == null)
        {
            this.getPurchaseUU();
        }
        else
        {
            GetPurchaseUUDataScrollVec = GUILayout.BeginScrollView(GetPurchaseUUDataScrollVec);
            drawDataAreaHourly(GetPurchaseUUResult);
            GUILayout.EndScrollView();
        }
    }

    /// <summary>
    /// Same parsing as getIUU, reading the rows from the GetPurchaseUUList key of the result.
    /// </summary>
    private void getPurchaseUU()
    {
        NowStep = KPISteps.Wait;

        KPI.getPurchaseUU((Client.NetworkHandler handle) =>
        {
            if (handle.code == 0)
            {
                var result = handle.response.result as JObject;
                var table = result.ToObject<Hashtable>();
                var rows = table["GetPurchaseUUList"] as JArray;
                this.GetPurchaseUUResult = rows.ToObject<List<Hashtable>>()
                    .Select(x => x["Context"].ToString())
                    .Select(x => JsonConvert.DeserializeObject<Hashtable>(x))
                    .OrderBy(x => x["Date"])
                    .ToList();

                NowStep = KPISteps.UseKPI;
            }
            else
            {
                // A non-null result after a failure stops the automatic refetch.
                this.GetPurchaseUUResult = this.GetPurchaseUUResult ?? new List<Hashtable>();
                setCheckMessage("課金UU集計データ", "データ取得に失敗しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
        }, Int32.Parse(this.GetPurchaseUUTargetYear), Int32.Parse(this.GetPurchaseUUTargetMonth));
    }

    /// <summary>
    /// Reports the outcome only; the purchase-UU table is not touched.
    /// </summary>
    private void createPurchaseUUExcel()
    {
        NowStep = KPISteps.Wait;

        KPI.createPurchaseUUExcel((Client.NetworkHandler handle) =>
        {
            if (handle.code == 0)
            {
                setCheckMessage("課金UU集計データ", "Excel出力に成功しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
            else
            {
                setCheckMessage("課金UU集計データ", "Excel出力に失敗しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
        }, Int32.Parse(this.GetPurchaseUUTargetYear), Int32.Parse(this.GetPurchaseUUTargetMonth));
    }

    /// <summary>
    /// Like drawIUU, but shows a total-sales row above the table and lays the table out with the
    /// Sales width and label tables.
    /// </summary>
    private void drawDailySales()
    {
        // 入力部 

        GUILayout.Space(30f);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Year [in]", rightLabelStyle);
        this.GetDailySalesTargetYear = GUILayout.TextArea(this.GetDailySalesTargetYear);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Month [in]", rightLabelStyle);
        this.GetDailySalesTargetMonth = GUILayout.TextArea(this.GetDailySalesTargetMonth);
        GUILayout.EndHorizontal();

        GUILayout.Space(10f);

        if (GUILayout.Button("*Get Data") && this.isValidInputDate(this.GetDailySalesTargetYear, this.GetDailySalesTargetMonth))
        {
            this.getDailySales();
        }

        if (this.GetDailySalesResult != null)
        {
            if (GUILayout.Button("*Output Excel") && this.isValidInputDate(this.GetDailySalesTargetYear, this.GetDailySalesTargetMonth))
            {
                this.createDailySalesExcel();
            }
        }

        GUILayout.Space(10f);

        // 表示部

        if (this.GetDailySalesResult == null)
        {
            this.getDailySales();
        }
        else
        {
            GUILayout.BeginHorizontal();
            // Both values are empty until the first successful fetch, since clearKPIParameter sets
            // them to empty strings.
            GUILayout.Label(this.GetDailySalesTotalSalesLabel, GUILayout.Width(150f));
            GUILayout.TextField(this.GetDailySalesTotalSales, GUILayout.Width(150f));
            GUILayout.EndHorizontal();

            GetDailySalesDataScrollVec = GUILayout.BeginScrollView(GetDailySalesDataScrollVec);
            this.drawDataAreaSales(GetDailySalesResult);
            GUILayout.EndScrollView();
        }
    }

    /// <summary>
    /// Same row parsing as getIUU, and also reads TotalSales from the same top-level result table.
    /// </summary>
    private void getDailySales()
    {
        NowStep = KPISteps.Wait;

        KPI.getDailySales((Client.NetworkHandler handle) =>
        {
            if (handle.code == 0)
            {
                var result = handle.response.result as JObject;
                var table = result.ToObject<Hashtable>();
                var rows = table["GetDailySalesList"] as JArray;
                this.GetDailySalesResult = rows.ToObject<List<Hashtable>>()
                    .Select(x => x["Context"].ToString())
                    .Select(x => JsonConvert.DeserializeObject<Hashtable>(x))
                    .OrderBy(x => x["Date"])
                    .ToList();

                // The label is built from the inputs as they are when the callback runs, so edits
                // made while waiting show up in it.
                this.GetDailySalesTotalSalesLabel = String.Format("{0}年{1}月 総売り上げ", this.GetDailySalesTargetYear, this.GetDailySalesTargetMonth);
                this.GetDailySalesTotalSales = table["TotalSales"].ToString();

                NowStep = KPISteps.UseKPI;
            }
            else
            {
                // On failure the total and its label keep their previous values; only the list
                // gets a non-null default.
                this.GetDailySalesResult = this.GetDailySalesResult ?? new List<Hashtable>();
                setCheckMessage("日別売り上げ集計データ", "データ取得に失敗しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
        }, Int32.Parse(this.GetDailySalesTargetYear), Int32.Parse(this.GetDailySalesTargetMonth));
    }

    /// <summary>
    /// Reports the outcome only; the sales table and total are not touched.
    /// </summary>
    private void createDailySalesExcel()
    {
        NowStep = KPISteps.Wait;

        KPI.createDailySalesExcel((Client.NetworkHandler handle) =>
        {
            if (handle.code == 0)
            {
                setCheckMessage("日別売り上げ集計データ", "Excel出力に成功しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
            else
            {
                setCheckMessage("日別売り上げ集計データ", "Excel出力に失敗しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
        }, Int32.Parse(this.GetDailySalesTargetYear), Int32.Parse(this.GetDailySalesTargetMonth));
    }

    /// <summary>
    /// Takes only a year; isValidInputDate is called without a month, so it checks that year alone,
    /// using month 1 and day 1 for the date check.
    /// </summary>
    private void drawMonthlySales()
    {
        // 入力部 

        GUILayout.Space(30f);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Year [in]", rightLabelStyle);
        this.GetMonthlySalesTargetYear = GUILayout.TextArea(this.GetMonthlySalesTargetYear);
        GUILayout.EndHorizontal();

        GUILayout.Space(10f);

        if (GUILayout.Button("*Get Data") && this.isValidInputDate(this.GetMonthlySalesTargetYear))
        {
            this.getMonthlySales();
        }

        if (this.GetMonthlySalesResult != null)
        {
            if (GUILayout.Button("*Output Excel") && this.isValidInputDate(this.GetMonthlySalesTargetYear))
            {
                this.createMonthlySalesExcel();
            }
        }

        GUILayout.Space(10f);

        // 表示部

        if (this.GetMonthlySalesResult == null)
        {
            // Automatic fetch for a year-only request; getMonthlySales switches to Wait, so it
            // runs once.
            this.getMonthlySales();
        }
        else
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(this.GetMonthlySalesTotalSalesLabel, GUILayout.Width(150f));
            GUILayout.TextField(this.GetMonthlySalesTotalSales, GUILayout.Width(150f));
            GUILayout.EndHorizontal();

            GetMonthlySalesDataScrollVec = GUILayout.BeginScrollView(GetMonthlySalesDataScrollVec);
            drawDataAreaSales(GetMonthlySalesResult);
            GUILayout.EndScrollView();
        }
    }

    /// <summary>
    /// Same parsing as getIUU, sending only the year, and reading TotalSales for the whole year
    /// from the result table.
    /// </summary>
    private void getMonthlySales()
    {
        NowStep = KPISteps.Wait;

        KPI.getMonthlySales((Client.NetworkHandler handle) =>
        {
            if (handle.code == 0)
            {
                var result = handle.response.result as JObject;
                var table = result.ToObject<Hashtable>();
                var rows = table["GetMonthlySalesList"] as JArray;
                this.GetMonthlySalesResult = rows.ToObject<List<Hashtable>>()
                    .Select(x => x["Context"].ToString())
                    .Select(x => JsonConvert.DeserializeObject<Hashtable>(x))
                    .OrderBy(x => x["Date"])
                    .ToList();

                // Read from the top-level table, next to the row list rather than inside any row.
                this.GetMonthlySalesTotalSales = table["TotalSales"].ToString();
                this.GetMonthlySalesTotalSalesLabel = String.Format("{0}年 総売り上げ", this.GetMonthlySalesTargetYear);

                NowStep = KPISteps.UseKPI;
            }
            else
            {
                this.GetMonthlySalesResult = this.GetMonthlySalesResult ?? new List<Hashtable>();
                setCheckMessage("月別売り上げ集計データ", "データ取得に失敗しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
        }, Int32.Parse(this.GetMonthlySalesTargetYear));
    }

    /// <summary>
    /// Sends only the year, as the fetch does.
    /// </summary>
    private void createMonthlySalesExcel()
    {
        NowStep = KPISteps.Wait;

        KPI.createMonthlySalesExcel((Client.NetworkHandler handle) =>
        {
            if (handle.code == 0)
            {
                setCheckMessage("月別売り上げ集計データ", "Excel出力に成功しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
            else
            {
                setCheckMessage("月別売り上げ集計データ", "Excel出力に失敗しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
        }, Int32.Parse(this.GetMonthlySalesTargetYear));
    }

    /// <summary>
    /// Same flow as drawIUU, drawn with the MusicInfo width and label tables.
    /// </summary>
    private void drawMusicInfo()
    {
        // 入力部 

        GUILayout.Space(30f);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Year [in]", rightLabelStyle);
        this.GetMusicInfoTargetYear = GUILayout.TextArea(this.GetMusicInfoTargetYear);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Month [in]", rightLabelStyle);
        this.GetMusicInfoTargetMonth = GUILayout.TextArea(this.GetMusicInfoTargetMonth);
        GUILayout.EndHorizontal();

        GUILayout.Space(10f);

        if (GUILayout.Button("*Get Data") && this.isValidInputDate(this.GetMusicInfoTargetYear, this.GetMusicInfoTargetMonth))
        {
            this.getMusicInfo();
        }

        if (this.GetMusicInfoResult != null)
        {
            if (GUILayout.Button("*Output Excel") && this.isValidInputDate(this.GetMusicInfoTargetYear, this.GetMusicInfoTargetMonth))
            {
                this.createMusicInfoExcel();
            }
        }

        GUILayout.Space(10f);

        // 表示部

        if (this.GetMusicInfoResult == null)
        {
            this.getMusicInfo();
        }
        else
        {
            GetMusicInfoDataScrollVec = GUILayout.BeginScrollView(this.GetMusicInfoDataScrollVec);
            drawDataAreaMusicInfo(this.GetMusicInfoResult);
            GUILayout.EndScrollView();
        }
    }

    /// <summary>
    /// Same parsing and sorting as getIUU, reading the rows from the GetMusicInfoList key.
    /// </summary>
    private void getMusicInfo()
    {
        NowStep = KPISteps.Wait;

        KPI.getMusicInfo((Client.NetworkHandler handle) =>
        {
            if (handle.code == 0)
            {
                var result = handle.response.result as JObject;
                var table = result.ToObject<Hashtable>();
                var rows = table["GetMusicInfoList"] as JArray;
                this.GetMusicInfoResult = rows.ToObject<List<Hashtable>>()
                    .Select(x => x["Context"].ToString())
                    .Select(x => JsonConvert.DeserializeObject<Hashtable>(x))
                    .OrderBy(x => x["Date"])
                    .ToList();

                NowStep = KPISteps.UseKPI;
            }
            else
            {
                // A non-null result after a failure stops the automatic refetch.
                this.GetMusicInfoResult = this.GetMusicInfoResult ?? new List<Hashtable>();
                setCheckMessage("楽曲関連情報集計データ", "データ取得に失敗しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
        }, Int32.Parse(this.GetMusicInfoTargetYear), Int32.Parse(this.GetMusicInfoTargetMonth));
    }

    /// <summary>
    /// Reports the outcome only; the music table is not touched.
    /// </summary>
    private void createMusicInfoExcel()
    {
        NowStep = KPISteps.Wait;

        KPI.createMusicInfoExcel((Client.NetworkHandler handle) =>
        {
            if (handle.code == 0)
            {
                setCheckMessage("楽曲関連情報集計データ", "Excel出力に成功しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
            else
            {
                setCheckMessage("楽曲関連情報集計データ", "Excel出力に失敗しました。", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
            }
        }, Int32.Parse(this.GetMusicInfoTargetYear), Int32.Parse(this.GetMusicInfoTargetMonth));
    }

    /// <summary>
    /// The aggregation form: each button checks the typed date, asks for confirmation with the date
    /// spelled out, and only on YES switches to Wait and starts the request, whose callback then
    /// shows the result.
    /// </summary>
    private void drawSum()
    {
        // 入力部 

        GUILayout.Space(30f);

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Year [in]", rightLabelStyle);
        this.SumTargetYear = GUILayout.TextArea(this.SumTargetYear);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Month [in]", rightLabelStyle);
        this.SumTargetMonth = GUILayout.TextArea(this.SumTargetMonth);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Target Day [in]", rightLabelStyle);
        this.SumTargetDay = GUILayout.TextArea(this.SumTargetDay);
        GUILayout.EndHorizontal();

        GUILayout.Space(10f);

        // 表示部

        if (GUILayout.Button("IUU集計") && this.isValidInputDate(this.SumTargetYear, this.SumTargetMonth, this.SumTargetDay))
        {
            // Built only after validation has passed, so the constructor has a valid date to work
            // with; it is used just to format the confirmation text.
            var sumDateTime = new DateTime(Int32.Parse(this.SumTargetYear), Int32.Parse(this.SumTargetMonth), Int32.Parse(this.SumTargetDay));

            // The ddd pattern adds the short day-of-week name in the current culture, so the user
            // can check the day before confirming.
            setCheckMessage("KPI集計", String.Format("{0} のIUU集計を行います。", sumDateTime.ToString("yyyy/MM/dd (ddd)")), "YES", new CheckDelegate(() =>
            {
                // Switching to Wait before the call means the form is hidden while the aggregation
                // runs.
                NowStep = KPISteps.Wait;

                // The day is sent as its own int; only the formatted date is used for display.
                KPI.sumIUU((Client.NetworkHandler handle) =>
                {
                    string message = String.Empty;
                    if (handle.code == 0)
                    {
                        message = "成功しました。";
                    }
                    else
                    {
                        message = "失敗しました。";
                    }

                    // The callback maps code 0 to one message and anything else to the other, then
                    // leaves the Wait screen through an OK button.
                    setCheckMessage("KPI集計", message, "OK", new CheckDelegate(() =>
                    {
                        NowStep = KPISteps.UseKPI;
                    }));

                }, Int32.Parse(this.SumTargetYear), Int32.Parse(this.SumTargetMonth), Int32.Parse(this.SumTargetDay));
            }), "NO", new CheckDelegate(() =>
            {
                // Declining sends no request and returns to the form with the inputs unchanged.
                NowStep = KPISteps.UseKPI;
            }));
        }

        GUILayout.Space(10f);

        // Same confirm, request and result flow as the IUU button, calling the DAU aggregation.
        if (GUILayout.Button("DAU集計") && this.isValidInputDate(this.SumTargetYear, this.SumTargetMonth, this.SumTargetDay))
        {
            var sumDateTime = new DateTime(Int32.Parse(this.SumTargetYear), Int32.Parse(this.SumTargetMonth), Int32.Parse(this.SumTargetDay));

            setCheckMessage("KPI集計", String.Format("{0} のDAU集計を行います。", sumDateTime.ToString("yyyy/MM/dd (ddd)")), "YES", new CheckDelegate(() =>
            {
                NowStep = KPISteps.Wait;

                KPI.sumDAU((Client.NetworkHandler handle) =>
                {
                    string message = String.Empty;
                    if (handle.code == 0)
                    {
                        message = "成功しました。";
                    }
                    else
                    {
                        message = "失敗しました。";
                    }

                    setCheckMessage("KPI集計", message, "OK", new CheckDelegate(() =>
                    {
                        NowStep = KPISteps.UseKPI;
                    }));

                }, Int32.Parse(this.SumTargetYear), Int32.Parse(this.SumTargetMonth), Int32.Parse(this.SumTargetDay));
            }), "NO", new CheckDelegate(() =>
            {
                NowStep = KPISteps.UseKPI;
            }));
        }

        GUILayout.Space(10f);

        // Same flow, calling the purchase-UU aggregation.
        if (GUILayout.Button("課金UU集計") && this.isValidInputDate(this.SumTargetYear, this.SumTargetMonth, this.SumTargetDay))
        {
            var sumDateTime = new DateTime(Int32.Parse(this.SumTargetYear), Int32.Parse(this.SumTargetMonth), Int32.Parse(this.SumTargetDay));

            setCheckMessage("KPI集計", String.Format("{0} の課金UU集計を行います。", sumDateTime.ToString("yyyy/MM/dd (ddd)")), "YES", new CheckDelegate(() =>
            {
                NowStep = KPISteps.Wait;

                KPI.sumPurchaseUU((Client.NetworkHandler handle) =>
                {
                    string message = String.Empty;
                    if (handle.code == 0)
                    {
                        message = "成功しました。";
                    }
                    else
                    {
                        message = "失敗しました。";
                    }

                    setCheckMessage("KPI集計", message, "OK", new CheckDelegate(() =>
                    {
                        NowStep = KPISteps.UseKPI;
                    }));

                }, Int32.Parse(this.SumTargetYear), Int32.Parse(this.SumTargetMonth), Int32.Parse(this.SumTargetDay));
            }), "NO", new CheckDelegate(() =>
            {
                NowStep = KPISteps.UseKPI;
            }));
        }

        GUILayout.Space(10f);

        // Same flow, calling the daily sales aggregation for the single typed day.
        if (GUILayout.Button("日別売り上げ集計") && this.isValidInputDate(this.SumTargetYear, this.SumTargetMonth, this.SumTargetDay))
        {
            var sumDateTime = new DateTime(Int32.Parse(this.SumTargetYear), Int32.Parse(this.SumTargetMonth), Int32.Parse(this.SumTargetDay));

            setCheckMessage("KPI集計", String.Format("{0} の日別売り上げ集計を行います。", sumDateTime.ToString("yyyy/MM/dd (ddd)")), "YES", new CheckDelegate(() =>
            {
                NowStep = KPISteps.Wait;

                KPI.sumDailySales((Client.NetworkHandler handle) =>
                {
                    string message = String.Empty;
                    if (handle.code == 0)
                    {
                        message = "成功しました。";
                    }
                    else
                    {
                        message = "失敗しました。";
                    }

                    setCheckMessage("KPI集計", message, "OK", new CheckDelegate(() =>
                    {
                        NowStep = KPISteps.UseKPI;
                    }));

                }, Int32.Parse(this.SumTargetYear), Int32.Parse(this.SumTargetMonth), Int32.Parse(this.SumTargetDay));
            }), "NO", new CheckDelegate(() =>
            {
                NowStep = KPISteps.UseKPI;
            }));
        }

        GUILayout.Space(10f);

        // Monthly aggregation checks only year and month and ignores the day field, so an
        // out-of-range day does not block it.
        if (GUILayout.Button("月別売り上げ集計") && this.isValidInputDate(this.SumTargetYear, this.SumTargetMonth))
        {
            // Day 1 is used just to build a valid DateTime for the year/month preview text.
            var sumDateTime = new DateTime(Int32.Parse(this.SumTargetYear), Int32.Parse(this.SumTargetMonth), 1);

            setCheckMessage("KPI集計", String.Format("{0} の月別売り上げ集計を行います。", sumDateTime.ToString("yyyy/MM")), "YES", new CheckDelegate(() =>
            {
                NowStep = KPISteps.Wait;

                // Sends only year and month, matching the check above.
                KPI.sumMonthlySales((Client.NetworkHandler handle) =>
                {
                    string message = String.Empty;
                    if (handle.code == 0)
                    {
                        message = "成功しました。";
                    }
                    else
                    {
                        message = "失敗しました。";
                    }

                    setCheckMessage("KPI集計", message, "OK", new CheckDelegate(() =>
                    {
                        NowStep = KPISteps.UseKPI;
                    }));

                }, Int32.Parse(this.SumTargetYear), Int32.Parse(this.SumTargetMonth));
            }), "NO", new CheckDelegate(() =>
            {
                NowStep = KPISteps.UseKPI;
            }));
        }

        GUILayout.Space(10f);

        // Same flow as the other daily buttons, calling the music aggregation.
        if (GUILayout.Button("楽曲関連集計") && this.isValidInputDate(this.SumTargetYear, this.SumTargetMonth, this.SumTargetDay))
        {
            var sumDateTime = new DateTime(Int32.Parse(this.SumTargetYear), Int32.Parse(this.SumTargetMonth), Int32.Parse(this.SumTargetDay));

            setCheckMessage("KPI集計", String.Format("{0} の楽曲関連集計を行います。", sumDateTime.ToString("yyyy/MM/dd (ddd)")), "YES", new CheckDelegate(() =>
            {
                NowStep = KPISteps.Wait;

                KPI.sumMusicInfo((Client.NetworkHandler handle) =>
                {
                    string message = String.Empty;
                    if (handle.code == 0)
                    {
                        message = "成功しました。";
                    }
                    else
                    {
                        message = "失敗しました。";
                    }

                    setCheckMessage("KPI集計", message, "OK", new CheckDelegate(() =>
                    {
                        NowStep = KPISteps.UseKPI;
                    }));

                }, Int32.Parse(this.SumTargetYear), Int32.Parse(this.SumTargetMonth), Int32.Parse(this.SumTargetDay));
            }), "NO", new CheckDelegate(() =>
            {
                NowStep = KPISteps.UseKPI;
            }));
        }
    }

    /// <summary>
    /// Thin wrappers that only pick the SumCategory, so the tabs do not pass the enum themselves.
    /// </summary>
    private void drawDataAreaHourly(List<Hashtable> dataList)
    {
        this.drawDataArea(dataList, SumCategory.Hourly);
    }

    private void drawDataAreaSales(List<Hashtable> dataList)
    {
        this.drawDataArea(dataList, SumCategory.Sales);
    }

    private void drawDataAreaMusicInfo(List<Hashtable> dataList)
    {
        this.drawDataArea(dataList, SumCategory.MusicInfo);
    }

    /// <summary>
    /// Columns come from the first row's keys, sorted as strings, so the numeric prefixes set the
    /// column order: keys such as 00_Date, 01_IUU, 02_IOS, 03_Android, then 10_Hour00 through
    /// 10_Hour23. Each header and cell width comes from the category's table.
    /// </summary>
    private void drawDataArea(List<Hashtable> dataList, SumCategory category)
    {
        // An empty list draws nothing, not even the header; this is what a failed first fetch
        // leaves behind.
        if (dataList.Count == 0)
        {
            return;
        }

        var nosortKeys = new List<string>();
        // Only the first row decides the columns: a key found only in later rows is not shown, and
        // a row missing one of these keys gets an empty cell because a Hashtable returns null for
        // an absent key.
        foreach (var key in dataList[0].Keys)
        {
            nosortKeys.Add(key.ToString());
        }

        // OrderBy on strings uses the default culture comparison; the two-digit prefixes keep
        // related columns together.
        var sortKeys = nosortKeys.OrderBy(x => x).ToList();

        // ヘッダ出力

        GUILayout.BeginHorizontal();
        foreach (var key in sortKeys)
        {
            int width = 0;
            string str = String.Empty;

            switch (category)
            {
                case SumCategory.Hourly:
                    width = this.convertDataWidthByHourly(key);
                    str = this.convertDisplayLabelByHourly(key);
                    break;
                case SumCategory.Sales:
                    width = this.convertDataWidthBySales(key);
                    str = this.convertDisplayLabelBySales(key);
                    break;
                case SumCategory.MusicInfo:
                    width = this.convertDataWidthByMusicInfo(key);
                    str = this.convertDisplayLabelByMusicInfo(key);
                    break;
            }

            // Setting min and max to the same value fixes the column width, so header cells and
            // data cells line up across rows.
            GUILayout.TextField(str, GUILayout.MinWidth(width), GUILayout.MaxWidth(width));
        }
        GUILayout.EndHorizontal();

        foreach (var row in dataList)
        {
            GUILayout.BeginHorizontal();

            foreach (var key in sortKeys)
            {
                int width = 0;

                switch (category)
                {
                    case SumCategory.Hourly:
                        width = this.convertDataWidthByHourly(key);
                        break;
                    case SumCategory.Sales:
                        width = this.convertDataWidthBySales(key);
                        break;
                    case SumCategory.MusicInfo:
                        width = this.convertDataWidthByMusicInfo(key);
                        break;
                }

                // The TextField return is discarded, so cells can be selected and copied but edits
                // are lost on the next pass.
                GUILayout.TextField(row[key] == null ? String.Empty : row[key].ToString(), GUILayout.MinWidth(width), GUILayout.MaxWidth(width));
            }

            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// Maps hourly-table keys to header text; a key not listed gets an empty header, though its
    /// column is still drawn.
    /// </summary>
    private string convertDisplayLabelByHourly(string key)
    {
        switch (key)
        {
            case "00_Date":
                return "日付";
            case "01_IUU":
                return "当日IUU";
            case "01_DAU":
                return "当日DAU";
            case "01_PurchaseUU":
                return "当日UU";
            case "02_IOS":
                return "iOS";
            case "03_Android":
                return "Android";
            case "10_Hour00":
                return "0時";
            case "10_Hour01":
                return "1時";
            case "10_Hour02":
                return "2時";
            case "10_Hour03":
                return "3時";
            case "10_Hour04":
                return "4時";
            case "10_Hour05":
                return "5時";
            case "10_Hour06":
                return "6時";
            case "10_Hour07":
                return "7時";
            case "10_Hour08":
                return "8時";
            case "10_Hour09":
                return "9時";
            case "10_Hour10":
                return "10時";
            case "10_Hour11":
                return "11時";
            case "10_Hour12":
                return "12時";
            case "10_Hour13":
                return "13時";
            case "10_Hour14":
                return "14時";
            case "10_Hour15":
                return "15時";
            case "10_Hour16":
                return "16時";
            case "10_Hour17":
                return "17時";
            case "10_Hour18":
                return "18時";
            case "10_Hour19":
                return "19時";
            case "10_Hour20":
                return "20時";
            case "10_Hour21":
                return "21時";
            case "10_Hour22":
                return "22時";
            case "10_Hour23":
                return "23時";
        }

        return String.Empty;
    }

    /// <summary>
    /// Date is 100 wide, the daily totals 60, and every hour column 50; a key not listed also falls
    /// back to 50.
    /// </summary>
    private int convertDataWidthByHourly(string key)
    {
        switch (key)
        {
            case "00_Date":
                return 100;
            case "01_IUU":
            case "01_DAU":
            case "01_PurchaseUU":
            case "02_IOS":
            case "03_Android":
                return 60;
            case "10_Hour00":
                return 50;
            case "10_Hour01":
                return 50;
            case "10_Hour02":
                return 50;
            case "10_Hour03":
                return 50;
            case "10_Hour04":
                return 50;
            case "10_Hour05":
                return 50;
            case "10_Hour06":
                return 50;
            case "10_Hour07":
                return 50;
            case "10_Hour08":
                return 50;
            case "10_Hour09":
                return 50;
            case "10_Hour10":
                return 50;
            case "10_Hour11":
                return 50;
            case "10_Hour12":
                return 50;
            case "10_Hour13":
                return 50;
            case "10_Hour14":
                return 50;
            case "10_Hour15":
                return 50;
            case "10_Hour16":
                return 50;
            case "10_Hour17":
                return 50;
            case "10_Hour18":
                return 50;
            case "10_Hour19":
                return 50;
            case "10_Hour20":
                return 50;
            case "10_Hour21":
                return 50;
            case "10_Hour22":
                return 50;
            case "10_Hour23":
                return 50;
        }

        return 50;
    }

    /// <summary>
    /// A key not listed gets an empty header; the Date and Month entries let the same table serve
    /// both daily and monthly sales.
    /// </summary>
    private string convertDisplayLabelBySales(string key)
    {
        switch (key)
        {
            case "00_Date":
                return "日付";
            case "00_Month":
                return "年月";
            case "01_TotalIUU":
                return "累計IUU";
            case "02_IUU":
                return "当日IUU";
            case "03_DAU":
                return "DAU";
            case "03_MAU":
                return "MAU";
            case "04_Sales":
                return "売り上げ";
            case "05_SalesIOS":
                return "売り上げ(iOS)";
            case "06_SalesAndroid":
                return "売り上げ(Android)";
            case "07_PurchaseUU":
                return "課金UU";
            case "08_ARPU":
                return "ARPU";
            case "09_ARPPU":
                return "ARPPU";
        }

        return String.Empty;
    }

    /// <summary>
    /// Date and month are 100 wide, the other keys listed here 85. A key not listed falls back to 50.
    /// </summary>
    private int convertDataWidthBySales(string key)
    {
        switch (key)
        {
            case "00_Date":
            case "00_Month":
                return 100;
            case "01_TotalIUU":
            case "02_IUU":
            case "03_DAU":
            case "03_MAU":
            case "04_Sales":
            case "05_SalesIOS":
            case "06_SalesAndroid":
            case "07_PurchaseUU":
            case "08_ARPU":
            case "09_ARPPU":
                return 85;
        }

        return 50;
    }

    /// <summary>
    /// Maps music-table keys to header text; a key not listed gets an empty header.
    /// </summary>
    private string convertDisplayLabelByMusicInfo(string key)
    {
        switch (key)
        {
            case "00_MusicCode":
                return "楽曲コード";
            case "01_MusicName":
                return "楽曲名";
            case "02_GroupCode":
                return "グループコード";
            case "03_GroupName":
                return "グループ名";
            case "04_DownloadCount":
                return "ダウンロード数";
            case "05_TotalPlayCount":
                return "総プレイ回数";
            case "06_PlayCountEasy":
                return "EASYプレイ回数";
            case "07_PlayCountNormal":
                return "NORMALプレイ回数";
            case "08_PlayCountHard":
                return "HARDプレイ回数";
        }

        return String.Empty;
        
    }

    /// <summary>
    /// Codes 100, names 150, counts 120; any other key falls back to 50.
    /// </summary>
    private int convertDataWidthByMusicInfo(string key)
    {
        switch (key)
        {
            case "00_MusicCode":
            case "02_GroupCode":
                return 100;
            case "01_MusicName":
            case "03_GroupName":
                return 150;
            case "04_DownloadCount":
            case "05_TotalPlayCount":
            case "06_PlayCountEasy":
            case "07_PlayCountNormal":
            case "08_PlayCountHard":
                return 120;
        }

        return 50;
    }

    /// <summary>
    /// Checks in order: every given part parses as an int, then each is in its coarse range, then
    /// the date exists. Month and day start at 1, so a part left out checks as the first of the
    /// month. For example month 2 with day 30 passes the range checks but fails the date check.
    /// Each failure opens a message whose OK returns to UseKPI.
    /// </summary>
    private bool isValidInputDate(string targetYear, string targetMonth = null, string targetDay = null)
    {
        int paramYear = 0;
        int paramMonth = 1;
        int paramDay = 1;

        // Int32.TryParse with default styles allows surrounding whitespace and a leading sign, so
        // a negative year parses here and is rejected by the range check below.
        if (!Int32.TryParse(targetYear, out paramYear))
        {
            setCheckMessage("入力データ", "不適切な文字列が含まれています。\n\n-> Target Year", "OK", new CheckDelegate(() =>
            {
                NowStep = KPISteps.UseKPI;
            }));
            return false;
        }

        // A null month means the caller did not ask for one; that differs from a typed but blank
        // field, which is passed as a string and checked.
        if (targetMonth != null && !Int32.TryParse(targetMonth, out paramMonth))
        {
            setCheckMessage("入力データ", "不適切な文字列が含まれています。\n\n-> Target Month", "OK", new CheckDelegate(() =>
            {
                NowStep = KPISteps.UseKPI;
            }));
            return false;
        }

        if (targetDay != null && !Int32.TryParse(targetDay, out paramDay))
        {
            setCheckMessage("入力データ", "不適切な文字列が含まれています。\n\n-> Target Day", "OK", new CheckDelegate(() =>
            {
                NowStep = KPISteps.UseKPI;
            }));
            return false;
        }

        // 1 to 9999 is the year range DateTime accepts, so the date check below cannot fail on the
        // year alone.
        if (paramYear < 1 || paramYear > 9999)
        {
            setCheckMessage("入力データ", "値の範囲を超えています。\n\n-> Target Year", "OK", new CheckDelegate(() =>
            {
                NowStep = KPISteps.UseKPI;
            }));
            return false;
        }

        if (targetMonth != null)
        {
            if (paramMonth < 1 || paramMonth > 12)
            {
                setCheckMessage("入力データ", "値の範囲を超えています。\n\n-> Target Month", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
                return false;
            }
        }

        if (targetDay != null)
        {
            // Days up to 31 pass here for every month; the DateTime check below rejects days a
            // given month does not have.
            if (paramDay < 1 || paramDay > 31)
            {
                setCheckMessage("入力データ", "値の範囲を超えています。\n\n-> Target Day", "OK", new CheckDelegate(() =>
                {
                    NowStep = KPISteps.UseKPI;
                }));
                return false;
            }
        }

        try
        {
            // Built only to see whether the constructor throws.
            new DateTime(paramYear, paramMonth, paramDay);
        }
        catch
        {
            // Reached when the parts are each in range but do not form a real date, such as day 31
            // in a 30-day month or day 29 of month 2 in a non-leap year.
            setCheckMessage("入力データ", "存在しない日付です", "OK", new CheckDelegate(() =>
            {
                NowStep = KPISteps.UseKPI;
            }));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Closes in reverse order of opening: the seq session opened in Start first, then the bridge
    /// opened in Awake.
    /// </summary>
    void OnDestroy()
    {
        SEQ.seq.seq_close();
        SystemBridgeCS.Close();
        Debug.Log("CLOSE");
    }

   // インストラクションの削除ツール
   // @取扱注意

    public bool DoUninstall = false;
    /// <summary>
    /// Public fields are shown in the Inspector, where both are set by hand; nothing else in this
    /// class sets them to true.
    /// </summary>
    public bool DoUninstallSafeButton = false;

    /// <summary>
    /// Unity calls OnDrawGizmos in the editor whenever the Scene view draws gizmos, so the wipe
    /// runs on the next repaint after both flags are ticked.
    /// </summary>
    void OnDrawGizmos() {
      if (DoUninstall) {
        if (DoUninstallSafeButton) {
          // Both flags are cleared before the deletions, so one arming triggers the wipe only once
          // even if a later step throws.
          DoUninstall = DoUninstallSafeButton = false;

          // Saved player preferences are wiped first, then the downloaded assets.
          PlayerPrefs.DeleteAll();

          AssetControl.Uninstall();
          
          Debug.Log("UNINSTALLED");
        }
      }else if (DoUninstallSafeButton) {
        // A DoUninstallSafeButton tick is discarded unless DoUninstall is already set, so
        // DoUninstall must be ticked first and DoUninstallSafeButton second.
        DoUninstallSafeButton = false;
      }
    }
}
