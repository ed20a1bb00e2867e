/*
 * Runs a Unity immediate-mode admin console: you pick a server environment, which sets
 * Client.endpoint, and then send manage commands for maintenance state, master data convert,
 * import, versioning and inspection, item grants, user search with Excel export, and a few server
 * tasks. OnGUI draws one screen per NowStep value: server selection, the tabbed tool screens, a
 * wait screen while a request runs, or a confirm/result dialog. Most buttons open a dialog through
 * setCheckMessage. Its YES delegate sets Wait and sends a client.command.Manage request, whose
 * callback opens a result dialog whose OK returns to UseManage. Per-tab state lives in private
 * properties that clearManageParameter resets each time a server is chosen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using com.quaretra.project.client;
using client = com.quaretra.project.client;
using com.quaretra.project.app;
using com.quaretra.project.app.control;

/// <summary>
/// Shared fields and properties tie the GUI passes together: a request's callback writes results
/// and NowStep, and the next OnGUI pass draws from them.
/// </summary>
public class ClientManage : MonoBehaviour
{
	private const string Master_Excel_Extension = "xlsx";
	/// <summary>
	/// Page size for the master data viewer. getMasterData requests this many records starting at
	/// page index times this value, and the page buttons are counted from it.
	/// </summary>
	private const int Max_Data_Count = 50;
	private const int Card_Pack_Index_Lower = 8;
	
	/// <summary>
	/// Base API address per environment. drawSelectServer makes one button per entry, in list
	/// order, and assigns the chosen value to Client.endpoint; the Real entry needs a confirmation
	/// first.
	/// </summary>
	static private List<KeyValuePair<VersionControl.SERVER_TYPE, string>> ManageServerUrls =
		new List<KeyValuePair<VersionControl.SERVER_TYPE, string>>()
	{
		new KeyValuePair<VersionControl.SERVER_TYPE, string>(VersionControl.SERVER_TYPE.Local, "http://localhost:52580/api"),
		new KeyValuePair<VersionControl.SERVER_TYPE, string>(VersionControl.SERVER_TYPE.Dev, "https://dev-manage.example/api"),
		new KeyValuePair<VersionControl.SERVER_TYPE, string>(VersionControl.SERVER_TYPE.Qa, "https://qa-manage.example/api"),
		new KeyValuePair<VersionControl.SERVER_TYPE, string>(VersionControl.SERVER_TYPE.Deploy, "https://deploy-manage.example/api"),
		new KeyValuePair<VersionControl.SERVER_TYPE, string>(VersionControl.SERVER_TYPE.Real, "https://real-manage.example/api"),
	};
	
	/// <summary>
	/// Shared minimum size for the main action buttons.
	/// </summary>
	static private readonly GUILayoutOption[] ButtonOptions = new GUILayoutOption[] { GUILayout.MinWidth(200), GUILayout.MinHeight(20) };
	
	/// <summary>
	/// Tab captions. The position of each caption is the index tested by the switch in
	/// drawUseManage, so reordering this array means reordering those cases.
	/// </summary>
	static private readonly string[] ManageCategory = new string[]
	{
		"Maintenance",
		"MasterImport",
		"ChangeMasterVersion",
		"MasterCheck",
		"AddItem",
		"SearchUser",
		"Others",
	};
	
	/// <summary>
	/// Created lazily in OnGUI because GUI.skin can only be read inside OnGUI; most tools use it
	/// for their right-aligned field captions.
	/// </summary>
	private GUIStyle rightLabelStyle { get; set; }
	
	/// <summary>
	/// Drives which screen OnGUI draws. Request callbacks and dialog delegates move it between
	/// values.
	/// </summary>
	private ManageSteps NowStep = ManageSteps.SelectServer;
	private VersionControl.SERVER_TYPE SelectedServer = VersionControl.SERVER_TYPE.Local;
	
	/// <summary>
	/// Screens of the console. Wait hides the tools while a request is in flight, so clicks cannot
	/// send a second request during that time.
	/// </summary>
	private enum ManageSteps
	{
		SelectServer,
		UseManage,
		Wait,
		DisplayCheckMessage,
	}
	
	/// <summary>
	/// Selected tab in drawUseManage. It survives server changes because clearManageParameter does
	/// not reset it.
	/// </summary>
	private int ToolbarSelectIndex = 0;
	
	private Vector2 ScrollPos { get; set; }
	
	/// <summary>
	/// Item choices for the AddItem tab. drawAddItem sends the selected index plus one as the item
	/// number, so the first entry goes out as 1 and the order here fixes which number each caption
	/// sends.
	/// </summary>
	static private string[] AddItemDefines = new string[]
	{
		"有料ダイヤモンド",//BillingGemChange
		"無料ダイヤモンド",//PaymentGemChange
		"有料リズムポイント",//BillingRPChange
		"無料リズムポイント",//PaymentRPChange
		"有料ヘッドフォン",//BillingRabbitChange
		"無料ヘッドフォン",//PaymenitRabbitChange
		"ニックネームチェンジャー",//NicknameChangeCount
		"カードパック(ノーマル)",
		"カードパック(プレミアム)",
		"カードパック(C)",
		"カードパック(B)",
		"カードパック(A)",
		"カードパック(S)",
		"カードパック(R)",
	};
	
	/// <summary>
	/// Search modes. Each value cast to int must match the position of its caption in
	/// SearchUserCategoryArr, because the toolbar index is cast back to this enum.
	/// </summary>
	private enum SearchUserCategory
	{
		UserId,
		Nickname,
		EmailAddress,
	}
	
	static private readonly string[] SearchUserCategoryArr = new string[]
	{
		"UserId で検索",
		"Nickname で検索",
		"EmailAddress で検索",
	};
	
	/// <summary>
	/// Index 0 means running and index 1 means maintenance. The prompt arrays in drawMaintenance
	/// and the IsMaintenance mapping in getMaintenanceState rely on this order.
	/// </summary>
	private string[] MaintenanceStateList = new string[]
	{
		"Running",
		"Maintenance",
	};
	
	void Awake()
	{
		// Opened here and closed in OnDestroy, so the two calls bracket the component's lifetime.
		SystemBridgeCS.Open();
		SSNative.Setup();
	}
	
	// Use this for initialization
	void Start()
	{
		// Closed again in OnDestroy through seq_close.
		SEQ.seq.seq_open(4, 4, 4);
		
		Client.setManageFlag();
		
		// Sends failed requests to the callback the request was made with, so every callback in
		// this class handles both outcomes by checking handle.code, where 0 is treated as success.
		Client.registExceptionHandler((handle) =>
		{
			if (handle.request.callback != null)
			{
				handle.request.callback(handle);
			}
		});
	}
	
	// Update is called once per frame
	void Update()
	{
		// Runs every frame, so the network handler is serviced even while the GUI shows the wait
		// screen.
		Client.NetworkHandler.updateDispose();
	}
	
	/// <summary>
	/// Unity can call this several times per frame, once per GUI event, so each screen must
	/// tolerate being drawn repeatedly. Only button clicks and the maintenance auto-fetch start
	/// work.
	/// </summary>
	void OnGUI()
	{
		// Built once and then reused; the fixed 200-pixel width lines the captions up across rows.
		if (rightLabelStyle == null)
		{
			rightLabelStyle = new GUIStyle(GUI.skin.label);
			rightLabelStyle.alignment = TextAnchor.MiddleRight;
			rightLabelStyle.padding.right = 10;
			rightLabelStyle.normal.background = null;
			rightLabelStyle.fixedWidth = 200;
		}
		
		switch (NowStep)
		{
		case ManageSteps.SelectServer:
			drawSelectServer();
			break;
			
		case ManageSteps.UseManage:
			drawUseManage();
			break;
			
		case ManageSteps.Wait:
			drawWait();
			break;
			
		case ManageSteps.DisplayCheckMessage:
			drawCheckMessage();
			break;
		}
	}
	
	/// <summary>
	/// Resets every tool's input and results so nothing from the previous server shows up after
	/// switching. Master check starts at version "0", add item at quantity "1", search at Nickname
	/// mode, and the Excel export target at -1, meaning no pending export.
	/// </summary>
	private void clearManageParameter()
	{
		CheckTitle = string.Empty;
		CheckMessage = string.Empty;
		CheckYesLabel = string.Empty;
		CheckNoLabel = string.Empty;
		CheckYesDelegate = null;
		CheckNoDelegate = null;
		MaintenanceGetStateFlag = false;
		MaintenanceNowState = string.Empty;
		MasterExcelUploadPath = string.Empty;
		MasterVersionUpdateSelected = 0;
		MasterVersionUpdateTop = 0;
		MasterVersionUpdateSet = string.Empty;
		MasterCheckSelectedVersion = "0";
		MasterCheckNamesList = null;
		MasterCheckNameIndex = 0;
		MasterCheckNameDisplayed = 0;
		MasterCheckNameTargetScrollVec = new Vector2();
		MasterCheckDatasList = null;
		MasterCheckDataTargetScrollVec = new Vector2();
		MasterCheckDataIndexList = null;
		MasterCheckDataIndexSelected = 0;
		MasterCheckDataIndexDisplayed = 0;
		MasterCheckDataIndexScrollVec = new Vector2();
		AddItemIndexScrollVec = new Vector2();
		AddItemUserName = string.Empty;
		AddItemSubject = string.Empty;
		AddItemDescription = string.Empty;
		AddItemItemIndex = 0;
		AddItemIndexScrollVec = new Vector2();
		AddItemQuantity = "1";
		AddIPAddress = string.Empty;
		SearchUserCategoryIndex = (int)SearchUserCategory.Nickname;
		SearchUserId = string.Empty;
		SearchUserName = string.Empty;
		SearchUserEmail = string.Empty;
		UserInfoList = null;
		SearchUserDataScrollVec = new Vector2();
		SearchUserOutputExcelUserId = -1;
	}
	
	/// <summary>
	/// Lists one button per environment. For every environment except Real, the click sets the
	/// server, the endpoint and the UseManage step and clears parameters at once. Real does the
	/// same only through the YES delegate of a confirmation dialog.
	/// </summary>
	private void drawSelectServer()
	{
		GUILayout.Label("Select Server");
		GUILayout.Space(10);
		
		foreach (var kv in ManageServerUrls)
		{
			if (GUILayout.Button(kv.Key.ToString(), ButtonOptions))
			{
				if (kv.Key == VersionControl.SERVER_TYPE.Real)
				{
					// The lambdas capture kv. In C# 5 and later each foreach iteration gets its
					// own variable, so the YES delegate applies the entry that was clicked.
					setCheckMessage("サーバ選択", "本番環境にアクセスしようとしています。\n本当によろしいですか？", "YES", () =>
					{
						SelectedServer = kv.Key;
						NowStep = ManageSteps.UseManage;
						
						Client.endpoint = kv.Value;
						
						clearManageParameter();
					}, "NO", () =>
					{
						// Declining returns to the list without touching Client.endpoint.
						NowStep = ManageSteps.SelectServer;
					});
				}
				else
				{
					SelectedServer = kv.Key;
					NowStep = ManageSteps.UseManage;
					
					Client.endpoint = kv.Value;
					
					clearManageParameter();
				}
			}
		}
	}
	
	/// <summary>
	/// Shown while NowStep is Wait, that is, between sending a request and its callback opening a
	/// dialog or returning to UseManage.
	/// </summary>
	private void drawWait()
	{
		GUILayout.BeginArea(new Rect(5, 5, Screen.width - 10, Screen.height - 10));
		
		GUILayout.Label("Please Wait...", rightLabelStyle);
		
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Signature of the dialog button actions. Each action sets the next NowStep itself, because
	/// drawCheckMessage never leaves the dialog on its own.
	/// </summary>
	delegate void CheckDelegate();
	
	private string CheckTitle { get; set; }
	private string CheckMessage { get; set; }
	private string CheckYesLabel { get; set; }
	private string CheckNoLabel { get; set; }
	private CheckDelegate CheckYesDelegate { get; set; }
	private CheckDelegate CheckNoDelegate { get; set; }
	
	/// <summary>
	/// Draws a button only when both its label and its delegate are set, so result dialogs built
	/// with just an OK label show a single button.
	/// </summary>
	private void drawCheckMessage()
	{
		GUILayout.BeginArea(new Rect(5, 5, Screen.width - 10, Screen.height - 10));
		
		GUILayout.Label("[" + CheckTitle + "]");
		
		GUILayout.Label(CheckMessage);
		
		GUILayout.BeginHorizontal();
		if (CheckYesLabel != null && CheckYesDelegate != null)
		{
			if (GUILayout.Button(CheckYesLabel))
			{
				// The delegate runs first, then its label and delegate are cleared. This keeps a
				// click from firing the same action twice while the step change takes effect.
				CheckYesDelegate();
				CheckYesLabel = null;
				CheckYesDelegate = null;
			}
		}
		if (CheckNoLabel != null && CheckNoDelegate != null)
		{
			if (GUILayout.Button(CheckNoLabel))
			{
				CheckNoDelegate();
				CheckNoLabel = null;
				CheckNoDelegate = null;
			}
		}
		
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Stores the dialog contents and switches to DisplayCheckMessage. Both buttons default to null
	/// and are then hidden. An earlier dialog's labels and delegates are overwritten, not merged.
	/// </summary>
	private void setCheckMessage(string title,
	                             string message,
	                             string yesLabel = null,
	                             CheckDelegate yesDelegate = null,
	                             string noLabel = null,
	                             CheckDelegate noDelegate = null)
	{
		CheckTitle = title;
		CheckMessage = message;
		CheckYesLabel = yesLabel;
		CheckYesDelegate = yesDelegate;
		CheckNoLabel = noLabel;
		CheckNoDelegate = noDelegate;
		
		NowStep = ManageSteps.DisplayCheckMessage;
	}
	
	/// <summary>
	/// Header with the current server and endpoint, a Change Server button, then the tab toolbar
	/// and the drawer for the selected tab.
	/// </summary>
	private void drawUseManage()
	{
		GUILayout.BeginArea(new Rect(5, 5, Screen.width - 10, Screen.height - 10));
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("SELECTED SERVER", rightLabelStyle);
		GUILayout.TextArea(SelectedServer.ToString());
		GUILayout.TextArea(Client.endpoint);
		GUILayout.EndHorizontal();
		
		// Going back to server selection empties the endpoint but leaves the tool state as it is.
		// That state is cleared on the next server choice through clearManageParameter.
		if (GUILayout.Button("Change Server", ButtonOptions))
		{
			SelectedServer = VersionControl.SERVER_TYPE.Local;
			NowStep = ManageSteps.SelectServer;
			
			Client.endpoint = string.Empty;
		}
		
		GUILayout.Space(10);
		
		ToolbarSelectIndex = GUILayout.Toolbar( ToolbarSelectIndex, ManageCategory );
		
		GUILayout.Space(20);
		
		switch (ToolbarSelectIndex)
		{
		case 0:
			drawMaintenance();
			break;
		case 1:
			drawMasterExcelImport();
			break;
		case 2:
			drawMasterVersionUpdate();
			break;
		case 3:
			drawMasterCheck();
			break;
		case 4:
			drawAddItem();
			break;
		case 5:
			drawSearchUser();
			break;
		case 6:
			drawUseManageOthers();
			break;
		}
		
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Set once the state has been fetched, whether the fetch worked or not. This keeps
	/// drawMaintenance from requesting again on every GUI pass after a failure.
	/// </summary>
	private bool MaintenanceGetStateFlag { get; set; }
	private int MaintenanceStateIndex { get; set; }
	private string MaintenanceNowState { get; set; }
	
	/// <summary>
	/// Fetches the current state the first time the tab is drawn after a server is chosen, then
	/// lets the user pick Running or Maintenance and apply it after confirmation.
	/// </summary>
	private void drawMaintenance()
	{
		GUILayout.Space(30);
		
		// getMaintenanceState switches to Wait right away, so the later GUI passes draw the wait
		// screen and do not start the fetch again.
		if (MaintenanceGetStateFlag == false)
		{
			getMaintenanceState();
		}
		
		if (MaintenanceGetStateFlag)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("Now", rightLabelStyle);
			GUILayout.TextArea(MaintenanceNowState);
			GUILayout.EndHorizontal();
			
			GUILayout.Space(10);
			
			GUILayout.BeginHorizontal(GUILayout.MinHeight(40));
			GUILayout.Label("Change State", rightLabelStyle);
			MaintenanceStateIndex = GUILayout.Toolbar(MaintenanceStateIndex, MaintenanceStateList);
			GUILayout.EndHorizontal();
			
			GUILayout.Space(30);
			
			if (GUILayout.Button("* Change Maintenance State", ButtonOptions))
			{
				// Both arrays are indexed by MaintenanceStateIndex and follow MaintenanceStateList
				// order: index 0 is the release prompt, index 1 the prompt for entering
				// maintenance.
				var stateMessage = new string[]
				{
					"メンテナンスを解除します。\nよろしいですか？",
					"メンテナンス状態にします。\nよろしいですか？",
				};
				var resultPreMessage = new string[]
				{
					"メンテナンス解除",
					"メンテナンス状態の設定",
				};
				setCheckMessage("メンテナンス", stateMessage[MaintenanceStateIndex], "YES", () =>
				{
					NowStep = ManageSteps.Wait;
					
					// The last argument is true only when the chosen entry is "Maintenance" (index
					// 1), so choosing Running sends false.
					client.command.Manage.setMaintenanceState((handle) =>
					{
						if (handle.code == 0)
						{
							// The Now field is updated only on success, from the toolbar selection
							// and not from a server reply.
							MaintenanceNowState = MaintenanceStateList[MaintenanceStateIndex];
							setCheckMessage("メンテナンス", resultPreMessage[MaintenanceStateIndex] + "が完了しました。", "OK", () =>
							{
								NowStep = ManageSteps.UseManage;
							});
						}
						else
						{
							setCheckMessage("メンテナンス", resultPreMessage[MaintenanceStateIndex] + "に失敗しました。", "OK", () =>
							{
								// After a failed change, OK fetches the state again so the toolbar
								// and Now field reflect the server, not the failed selection.
								getMaintenanceState();
							});
						}
						
					}, MaintenanceStateList[MaintenanceStateIndex] == "Maintenance");
					
				}, "NO", () =>
				{
					NowStep = ManageSteps.UseManage;
				});
			}
		}
	}
	
	/// <summary>
	/// Switches to Wait, then on reply returns to UseManage and marks the state as fetched, even on
	/// failure. Failure shows a dialog instead of filling the fields.
	/// </summary>
	void getMaintenanceState()
	{
		NowStep = ManageSteps.Wait;
		
		client.command.Manage.getMaintenanceState((handle) =>
		{
			NowStep = ManageSteps.UseManage;
			MaintenanceGetStateFlag = true;
			
			if (handle.code == 0)
			{
				JObject jobj = (JObject)handle.response.result;
				Hashtable currenthash = jobj.ToObject<Hashtable>();
				
				// Maps the boolean to a list index: "true" gives 1 ("Maintenance") and "false"
				// gives 0 ("Running"). bool.Parse throws on any other text, and a missing key
				// makes ToString fail on null.
				MaintenanceStateIndex = bool.Parse(currenthash["IsMaintenance"].ToString()) ? 1 : 0;
				MaintenanceNowState = MaintenanceStateList[MaintenanceStateIndex];
			}
			else
			{
				setCheckMessage("メンテナンス", "メンテナンス状態の取得に失敗しました。", "OK", () =>
				{
					NowStep = ManageSteps.UseManage;
				});
			}
		});
	}
	
	private string MasterExcelUploadPath { get; set; }
	
	/// <summary>
	/// Two separate steps, Convert and then Import, each behind its own confirmation. The code does
	/// not enforce their order; the numbered captions only suggest it.
	/// </summary>
	void drawMasterExcelImport()
	{
		GUILayout.Space(30);
		
		GUILayout.Label("※ 事前にマスタExcelファイルをストレージに配置してください。 ※");
		
		GUILayout.Space(30);
		
		if (GUILayout.Button("* (1) Convert", ButtonOptions))
		{
			setCheckMessage("マスタコンバート", "アップロード済みのExcelファイルを使用してコンバートを行います。", "YES", () =>
			{
				NowStep = ManageSteps.Wait;
				
				client.command.Manage.convertMasterDataFromExcel((handle) =>
				{
					if (handle.code == 0)
					{
						setCheckMessage("マスタコンバート", "コンバートが完了しました。", "OK", () =>
						{
							NowStep = ManageSteps.UseManage;
						});
					}
					else
					{
						setCheckMessage("マスタコンバート", "コンバートに失敗しました。", "OK", () =>
						{
							NowStep = ManageSteps.UseManage;
						});
					}
				});
				
			}, "NO", () =>
			{
				NowStep = ManageSteps.UseManage;
			});
		}
		
		GUILayout.Space(30);
		
		if (GUILayout.Button("* (2) Import", ButtonOptions))
		{
			setCheckMessage("マスタインポート", "コンバートしたマスタデータをインポートします。\n完了まで数分かかる場合があります。", "YES", () =>
			{
				NowStep = ManageSteps.Wait;
				
				client.command.Manage.importMasterData((handle) =>
				{
					if (handle.code == 0)
					{
						setCheckMessage("マスタコンバート", "インポートが完了しました。", "OK", () =>
						{
							NowStep = ManageSteps.UseManage;
						});
					}
					else
					{
						setCheckMessage("マスタコンバート", "インポートに失敗しました。", "OK", () =>
						{
							NowStep = ManageSteps.UseManage;
						});
					}
				});
				
			}, "NO", () =>
			{
				NowStep = ManageSteps.UseManage;
			});
		}
	}
	
	/// <summary>
	/// Now and top master versions from the last refresh, plus the editable target version as text.
	/// All three start at zero or empty after a server change until Refresh is pressed.
	/// </summary>
	private long MasterVersionUpdateSelected { get; set; }
	private long MasterVersionUpdateTop { get; set; }
	private string MasterVersionUpdateSet { get; set; }
	
	void drawMasterVersionUpdate()
	{
		GUILayout.Space(30);
		
		if (GUILayout.Button("Refresh Master Version", ButtonOptions))
		{
			NowStep = ManageSteps.Wait;
			
			client.command.Manage.getMasterVersion((handle) =>
			{
				if (handle.code == 0)
				{
					JObject jobj = (JObject)handle.response.result;
					Hashtable currenthash = jobj.ToObject<Hashtable>();
					
					// Both values come back as JSON and go through ToString and long.Parse, so a
					// missing key or non-numeric value throws inside the callback.
					MasterVersionUpdateSelected = long.Parse(currenthash["NowMasterVersion"].ToString());
					MasterVersionUpdateTop = long.Parse(currenthash["TopMasterVersion"].ToString());
					// Prefills the target field with the top version, so accepting the default
					// changes to the newest version.
					MasterVersionUpdateSet = MasterVersionUpdateTop.ToString();
					
					//MasterCheck用に初期値を設定
					MasterCheckSelectedVersion = MasterVersionUpdateTop.ToString();
					
					setCheckMessage("マスタバージョン更新", "リフレッシュが完了しました。", "OK", () =>
					{
						NowStep = ManageSteps.UseManage;
					});
				}
				else
				{
					setCheckMessage("マスタバージョン更新", "リフレッシュに失敗しました。", "OK", () =>
					{
						NowStep = ManageSteps.UseManage;
					});
				}
			});
		}
		
		GUILayout.Space(30);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Now Version / Top Version", rightLabelStyle);
		GUILayout.TextArea(MasterVersionUpdateSelected.ToString() + " / " + MasterVersionUpdateTop.ToString());
		GUILayout.EndHorizontal();
		
		GUILayout.Space(10);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Update Version [in]", rightLabelStyle);
		MasterVersionUpdateSet = GUILayout.TextArea(MasterVersionUpdateSet);
		GUILayout.EndHorizontal();
		
		GUILayout.Space(30);
		
		if (GUILayout.Button("*Change Master Version", ButtonOptions))
		{
			int version = 0;
			// The target is checked as an int, although the refreshed versions are held as long,
			// so text beyond int range is rejected here with the invalid-text dialog.
			if (int.TryParse(MasterVersionUpdateSet, out version) == false)
			{
				setCheckMessage("マスタバージョン更新", "不適切な文字列が含まれています。\n\n-> Update Version", "OK", () =>
				{
					NowStep = ManageSteps.UseManage;
				});
			}
			else
			{
				setCheckMessage("マスタバージョン更新", "マスタバージョンを " + MasterVersionUpdateSet + " に更新します。", "YES", () =>
				{
					NowStep = ManageSteps.Wait;
					
					// The field cannot be edited while the dialog is open, so int.Parse at send
					// time sees the text already checked by TryParse. On success only the Now
					// version is updated, from UpdateMasterVersion in the reply.
					client.command.Manage.changeMasterVersion((handle) =>
					{
						if (handle.code == 0)
						{
							JObject jobj = (JObject)handle.response.result;
							Hashtable currenthash = jobj.ToObject<Hashtable>();
							
							MasterVersionUpdateSelected = long.Parse(currenthash["UpdateMasterVersion"].ToString());
							
							setCheckMessage("マスタバージョン更新", "マスタバージョンの更新が完了しました。", "OK", () =>
							{
								NowStep = ManageSteps.UseManage;
							});
						}
						else
						{
							setCheckMessage("マスタバージョン更新", "マスタバージョンの更新に失敗しました。", "OK", () =>
							{
								NowStep = ManageSteps.UseManage;
							});
						}
					}, int.Parse(MasterVersionUpdateSet));
				}, "NO", () =>
				{
					NowStep = ManageSteps.UseManage;
				});
			}
		}
	}
	
	/// <summary>
	/// State of the master data viewer: the version text, the sorted table names, the selected and
	/// last-fetched table index, the fetched page of records, the page captions, and the selected
	/// and last-fetched page index.
	/// </summary>
	private string MasterCheckSelectedVersion { get; set; }
	private string[] MasterCheckNamesList { get; set; }
	private int MasterCheckNameIndex { get; set; }
	private int MasterCheckNameDisplayed { get; set; }
	private Vector2 MasterCheckNameTargetScrollVec { get; set; }
	private List<Hashtable> MasterCheckDatasList { get; set; }
	private Vector2 MasterCheckDataTargetScrollVec { get; set; }
	private string[] MasterCheckDataIndexList { get; set; }
	private int MasterCheckDataIndexSelected { get; set; }
	private int MasterCheckDataIndexDisplayed { get; set; }
	private Vector2 MasterCheckDataIndexScrollVec { get; set; }
	
	/// <summary>
	/// Refresh loads the table names for the typed version. Picking a table or a page then fetches
	/// records through getMasterData, and the records show as a grid with one column per key.
	/// </summary>
	void drawMasterCheck()
	{
		GUILayout.Space(30);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Selected Version [in]", rightLabelStyle);
		MasterCheckSelectedVersion = GUILayout.TextArea(MasterCheckSelectedVersion);
		GUILayout.EndHorizontal();
		
		GUILayout.Space( 10 );
		
		if (GUILayout.Button("Refresh Master Names", ButtonOptions))
		{
			int version = 0;
			if (parseSelectedVersion(out version))
			{
				NowStep = ManageSteps.Wait;
				
				client.command.Manage.getAllMasterNames((handle) =>
				{
					if (handle.code == 0)
					{
						JObject jobj = (JObject)handle.response.result;
						Hashtable currenthash = jobj.ToObject<Hashtable>();
						
						var array = (JArray)currenthash["MasterNames"];
						// Each entry's MasterName is taken and the names are sorted, so toolbar
						// positions follow alphabetical order, not server order.
						var masterNamesList = array.ToObject<List<Hashtable>>().Select(x => x["MasterName"].ToString()).OrderBy(x => x);
						
						MasterCheckNamesList = masterNamesList.ToArray();
						MasterCheckNameIndex = 0;
						// Setting -1 makes the index 0 selected below differ from it on the next
						// pass, which triggers the first data fetch for the first table
						// automatically.
						MasterCheckNameDisplayed = -1;//0固定だと初期化されないのでマイナス値に設定しておく
						
						setCheckMessage("マスタチェック", "リフレッシュが完了しました。", "OK", () =>
						{
							NowStep = ManageSteps.UseManage;
						});
					}
					else
					{
						setCheckMessage("マスタチェック", "リフレッシュに失敗しました。", "OK", () =>
						{
							NowStep = ManageSteps.UseManage;
						});
					}
				}, version);
			}
		}
		
		GUILayout.Space( 10 );
		
		if (MasterCheckNamesList != null)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("Target Table", rightLabelStyle);
			MasterCheckNameTargetScrollVec = GUILayout.BeginScrollView(MasterCheckNameTargetScrollVec, GUILayout.MinHeight(40));
			MasterCheckNameIndex = GUILayout.Toolbar(MasterCheckNameIndex, MasterCheckNamesList);
			
			// Detects a table change by comparing with the last fetched index. The page selection
			// goes back to the first page before fetching, so the request starts at offset 0.
			if (MasterCheckNameIndex != MasterCheckNameDisplayed)
			{
				MasterCheckDataIndexSelected = 0;
				MasterCheckDataIndexDisplayed = 0;
				
				//onChangeMasterName
				getMasterData();
			}
			
			// Updated even when the fetch could not start, for example on invalid version text, so
			// a failed parse does not repeat on every GUI pass.
			MasterCheckNameDisplayed = MasterCheckNameIndex;
			
			GUILayout.EndScrollView();
			GUILayout.EndHorizontal();
		}
		
		GUILayout.Space( 10 );
		
		if (MasterCheckDatasList != null)
		{
			MasterCheckDataIndexScrollVec = GUILayout.BeginScrollView(MasterCheckDataIndexScrollVec);
			MasterCheckDataIndexSelected = GUILayout.Toolbar(MasterCheckDataIndexSelected, MasterCheckDataIndexList);
			GUILayout.EndScrollView();
			
			// A page change stores the new page as displayed before fetching. getMasterData then
			// requests offset page index times Max_Data_Count, for example page button "3" (index
			// 2) gives offset 100.
			if (MasterCheckDataIndexSelected != MasterCheckDataIndexDisplayed)
			{
				MasterCheckDataIndexDisplayed = MasterCheckDataIndexSelected;
				
				//onChangeMasterDataIndex
				getMasterData();
			}
			
			MasterCheckDataTargetScrollVec = GUILayout.BeginScrollView(MasterCheckDataTargetScrollVec);
			
			// key列を取得
			var keys = new List<string>();
			// Indexing element 0 is sound here: getMasterData sets this list only when the reply
			// has at least one record and sets it to null otherwise.
			foreach (object key in MasterCheckDatasList[0].Keys)
			{
				keys.Add(key.ToString());
			}
			// Columns come from the first record's keys in alphabetical order. Records missing a
			// key show an empty cell.
			keys = keys.OrderBy(x => x).ToList();
			
			// key列を表示
			GUILayout.BeginHorizontal();
			foreach (string key in keys)
			{
				GUILayout.TextField(key, GUILayout.MinWidth(150), GUILayout.MaxWidth(150));
			}
			GUILayout.EndHorizontal();
			
			// value列を表示
			foreach (Hashtable target in MasterCheckDatasList)
			{
				GUILayout.BeginHorizontal();
				foreach (string key in keys)
				{
					GUILayout.TextField((target[key] == null ? string.Empty : target[key].ToString()), GUILayout.MinWidth(150), GUILayout.MaxWidth(150));
				}
				GUILayout.EndHorizontal();
			}
			
			GUILayout.EndScrollView();
		}
	}
	
	/// <summary>
	/// Parses the version text typed into the master check field. On failure it opens the
	/// invalid-text dialog and returns false, with version left at 0, so callers only need to stop.
	/// </summary>
	bool parseSelectedVersion(out int version)
	{
		if (int.TryParse(MasterCheckSelectedVersion, out version))
		{
			return true;
		}
		
		setCheckMessage("マスタチェック", "不適切な文字列が含まれています。\n\n-> Selected Version", "OK", () =>
		{
			NowStep = ManageSteps.UseManage;
		});
		return false;
	}
	
	/// <summary>
	/// Requests one page of the selected table for the typed version, using the selected page index
	/// times Max_Data_Count as offset and Max_Data_Count as count. It rebuilds both the record list
	/// and the page captions from the reply.
	/// </summary>
	void getMasterData()
	{
		int version = 0;
		if (parseSelectedVersion(out version) == false)
		{
			return;
		}
		
		NowStep = ManageSteps.Wait;
		
		client.command.Manage.getMasterData((handle) =>
		{
			if (handle.code == 0)
			{
				JObject jobj = (JObject)handle.response.result;
				Hashtable currenthash = jobj.ToObject<Hashtable>();
				
				var mds = (JArray)currenthash["MasterDatas"];
				
				if (mds.Count > 0)
				{
					// Each record's Context field holds a JSON string that is parsed into its own
					// Hashtable. Records are then ordered by their code value.
					MasterCheckDatasList = mds.ToObject<List<Hashtable>>().Select(x => x["Context"].ToString()).Select(x => JsonConvert.DeserializeObject<Hashtable>(x)).OrderBy(x => x["code"]).ToList();					
					
					var dataIndexList = new List<string>();
					
					// Counts pages by ceiling division of DataCount by Max_Data_Count, always with
					// at least one page. For example DataCount 120 adds "1", "2", "3" and stops at
					// 3*50 = 150 >= 120, while exactly 100 stops after "2".
					int count = 0;
					while (true)
					{
						dataIndexList.Add((count + 1).ToString());
						count++;
						if ((count * Max_Data_Count) >= int.Parse(currenthash["DataCount"].ToString()))
						{
							break;
						}
					}
					
					MasterCheckDataIndexList = dataIndexList.ToArray();
					
					// Success with data returns straight to the tools without a result dialog, so
					// paging feels immediate.
					NowStep = ManageSteps.UseManage;
				}
				else
				{
					// Clearing the list hides the grid and page bar, which would otherwise keep
					// showing the previous table's records.
					MasterCheckDatasList = null;
					setCheckMessage("マスタチェック", "データがありません。", "OK", () =>
					{
						NowStep = ManageSteps.UseManage;
					});
				}
			}
			else
			{
				MasterCheckDatasList = null;
				setCheckMessage("マスタチェック", "データ取得に失敗しました。", "OK", () =>
				{
					NowStep = ManageSteps.UseManage;
				});
			}
		},
		version,
		MasterCheckNamesList[MasterCheckNameIndex],
		MasterCheckDataIndexSelected * Max_Data_Count,
		Max_Data_Count);
	}
	
	/// <summary>
	/// Inputs for granting an item to a user by name. Quantity is kept as text and parsed only when
	/// Add Item is pressed.
	/// </summary>
	private Vector2 AddItemScrollVec { get; set; }
	private string AddItemUserName { get; set; }
	private string AddItemSubject { get; set; }
	private string AddItemDescription { get; set; }
	private int AddItemItemIndex { get; set; }
	private Vector2 AddItemIndexScrollVec { get; set; }
	private string AddItemQuantity { get; set; }
	
	void drawAddItem()
	{
		GUILayout.Space(30);
		
		AddItemScrollVec = GUILayout.BeginScrollView(AddItemScrollVec);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("User Name [in]", rightLabelStyle);
		AddItemUserName = GUILayout.TextField(AddItemUserName);
		GUILayout.EndHorizontal();
		
		GUILayout.Space(10);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Subject [in]", rightLabelStyle);
		AddItemSubject = GUILayout.TextField(AddItemSubject);
		GUILayout.EndHorizontal();
		
		GUILayout.Space(10);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Description [in]", rightLabelStyle);
		AddItemDescription = GUILayout.TextField(AddItemDescription);
		GUILayout.EndHorizontal();
		
		GUILayout.Space(10);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Item", rightLabelStyle);
		AddItemIndexScrollVec = GUILayout.BeginScrollView(AddItemIndexScrollVec, GUILayout.MinHeight(40), GUILayout.MaxHeight(40));
		AddItemItemIndex = GUILayout.Toolbar(AddItemItemIndex, AddItemDefines);
		GUILayout.EndScrollView();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(10);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Quantity [in]", rightLabelStyle);
		AddItemQuantity = GUILayout.TextField(AddItemQuantity);
		GUILayout.EndHorizontal();
		
		GUILayout.Space(30);
		
		// A valid quantity leads to a confirmation that repeats every field. Any text TryParse
		// rejects, including an empty string, shows the invalid-text dialog instead. Zero and
		// negative numbers pass this check.
		if (GUILayout.Button("*Add Item", ButtonOptions))
		{
			int quantity = 0;
			if (int.TryParse(AddItemQuantity, out quantity))
			{
				var check = new StringBuilder();
				check.Append("下記の内容でアイテムを付与します。").Append("\n\n");
				check.Append("User Name : ").Append(AddItemUserName).Append("\n");
				check.Append("Subject : ").Append(AddItemSubject).Append("\n");
				check.Append("Description : ").Append(AddItemDescription).Append("\n");
				check.Append("Item : ").Append(AddItemDefines[AddItemItemIndex]).Append("\n");
				check.Append("Quantity : ").Append(AddItemQuantity);
				
				setCheckMessage("アイテム付与", check.ToString(), "YES", () =>
				{
					NowStep = ManageSteps.Wait;
					
					client.command.Manage.addItemMessage((handle) =>
					{
						string message = string.Empty;
						
						if (handle.code == 0)
						{
							// The reply is sorted into success, an unknown-user result code, and
							// any other failure, and each gets its own message naming the user.
							message = AddItemUserName + "\n\nへのアイテム付与が完了しました。";
						}
						else if (handle.code == (int)Client.RESULT_CODES.ACCOUNT.NOTFOUND_USER)
						{
							message = AddItemUserName + "\n\nは存在しないユーザです。";
						}
						else
						{
							message = AddItemUserName + "\n\nへのアイテム付与に失敗しました。";
						}
						
						setCheckMessage("アイテム付与", message, "OK", () =>
						{
							NowStep = ManageSteps.UseManage;
						});
						
					}, AddItemUserName, AddItemSubject, AddItemDescription, (AddItemItemIndex + 1), int.Parse(AddItemQuantity));
				}, "NO", () =>
				{
					NowStep = ManageSteps.UseManage;
				});
			}
			else
			{
				setCheckMessage("アイテム付与", "不適切な文字列が含まれています。\n\n-> Quantity", "OK", () =>
				{
					NowStep = ManageSteps.UseManage;
				});
			}
		}
		
		GUILayout.EndScrollView();
	}
	
	/// <summary>
	/// Search inputs, one per mode. Only the text of the current mode is used, and the others are
	/// emptied when a search is sent.
	/// </summary>
	private int SearchUserCategoryIndex { get; set; }
	private string SearchUserId { get; set; }
	private string SearchUserName { get; set; }
	private string SearchUserEmail { get; set; }
	
	/// <summary>
	/// One search result row, built from a result Hashtable. A missing key makes ToString fail on
	/// null, and a non-numeric UserIdStr makes long.Parse throw, either of which aborts building
	/// the whole list.
	/// </summary>
	public class GetUserInfo
	{
		public long UserId { get; set; }
		public string UserName { get; set; }
		public string EmailAddress { get; set; }
		public string AccountPassword { get; set; }
		public string UpdateDateStr { get; set; }
		
		public GetUserInfo(Hashtable hash)
		{
			UserId = long.Parse(hash["UserIdStr"].ToString());
			UserName = hash["UserName"].ToString();
			EmailAddress = hash["EmailAddress"].ToString();
			AccountPassword = hash["AccountPassword"].ToString();
			UpdateDateStr = hash["UpdateDateStr"].ToString();
		}
	}
	
	private List<GetUserInfo> UserInfoList { get; set; }
	private Vector2 SearchUserDataScrollVec { get; set; }
	private long SearchUserOutputExcelUserId { get; set; }
	
	/// <summary>
	/// Draws the mode toolbar, the single input for the chosen mode, the Search button, and the
	/// result table with one export button per row. A pending export ID set on an earlier pass
	/// opens its confirmation dialog.
	/// </summary>
	void drawSearchUser()
	{
		GUILayout.Space(30);
		
		SearchUserCategoryIndex = GUILayout.Toolbar(SearchUserCategoryIndex, SearchUserCategoryArr);
		
		GUILayout.Space(10);
		
		GUILayout.BeginHorizontal();
		switch ((SearchUserCategory)SearchUserCategoryIndex)
		{
		case SearchUserCategory.UserId:
			GUILayout.Label("UserId [in]", rightLabelStyle);
			SearchUserId = GUILayout.TextField(SearchUserId);
			break;
		case SearchUserCategory.Nickname:
			GUILayout.Label("Nickname [in]", rightLabelStyle);
			SearchUserName = GUILayout.TextField(SearchUserName);
			break;
		case SearchUserCategory.EmailAddress:
			GUILayout.Label("EmailAddress [in]", rightLabelStyle);
			SearchUserEmail = GUILayout.TextField(SearchUserEmail);
			break;
		}
		GUILayout.EndHorizontal();
		
		GUILayout.Space(10);
		
		if (GUILayout.Button("*Search User", ButtonOptions))
		{
			// Searching with an empty field for the chosen mode shows a prompt instead of sending
			// a request.
			if ((SearchUserCategoryIndex == (int)SearchUserCategory.UserId && SearchUserId == string.Empty) ||
			    (SearchUserCategoryIndex == (int)SearchUserCategory.Nickname && SearchUserName == string.Empty) ||
			    (SearchUserCategoryIndex == (int)SearchUserCategory.EmailAddress && SearchUserEmail == string.Empty))
			{
				NowStep = ManageSteps.DisplayCheckMessage;
				setCheckMessage("ユーザ検索", "検索条件を入力してください。", "OK", () =>
				{
					NowStep = ManageSteps.UseManage;
				});
			}
			else
			{
				// Blanks the fields of the other modes, so exactly one non-empty criterion reaches
				// searchUser.
				SearchUserId = (SearchUserCategoryIndex == (int)SearchUserCategory.UserId ? SearchUserId : string.Empty);
				SearchUserName = (SearchUserCategoryIndex == (int)SearchUserCategory.Nickname ? SearchUserName : string.Empty);
				SearchUserEmail = (SearchUserCategoryIndex == (int)SearchUserCategory.EmailAddress ? SearchUserEmail : string.Empty);
				
				NowStep = ManageSteps.Wait;
				
				client.command.Manage.searchUser((handle) =>
				{
					if (handle.code == 0)
					{
						JObject jobj = (JObject)handle.response.result;
						Hashtable currenthash = jobj.ToObject<Hashtable>();
						
						var userInfos = (JArray)currenthash["GetUserInfo"];
						
						// An empty list (not null) after a search with no hits still draws the
						// header row with no data rows, which shows that nothing matched.
						UserInfoList = new List<GetUserInfo>();
						
						if (userInfos.Count > 0)
						{
							// Sorted newest first by comparing UpdateDateStr as text, so the order
							// is only by time if the server formats the dates to sort as text.
							UserInfoList = userInfos.Select(x =>
							{
								var hash = x.ToObject<Hashtable>();
								return new GetUserInfo(hash);
							}).OrderByDescending(x => x.UpdateDateStr).ToList();
						}
						
						NowStep = ManageSteps.UseManage;
					}
					else
					{
						setCheckMessage("ユーザ検索", "ユーザ検索に失敗しました。", "OK", () =>
						{
							NowStep = ManageSteps.UseManage;
						});
					}
				}, SearchUserId, SearchUserName, SearchUserEmail);
			}
		}
		
		GUILayout.Space(10);
		
		if (UserInfoList != null)
		{
			GUILayout.BeginHorizontal();
			GUILayout.TextField("Excel", GUILayout.MinWidth(100), GUILayout.MaxWidth(100));
			GUILayout.TextField("ユーザID", GUILayout.MinWidth(200), GUILayout.MaxWidth(200));
			GUILayout.TextField("ニックネーム", GUILayout.MinWidth(200), GUILayout.MaxWidth(200));
			GUILayout.TextField("メールアドレス", GUILayout.MinWidth(200), GUILayout.MaxWidth(200));
			GUILayout.TextField("パスワード", GUILayout.MinWidth(200), GUILayout.MaxWidth(200));
			GUILayout.TextField("更新時間", GUILayout.MinWidth(200), GUILayout.MaxWidth(200));
			GUILayout.EndHorizontal();
			
			SearchUserDataScrollVec = GUILayout.BeginScrollView(SearchUserDataScrollVec);
			
			if (UserInfoList.Count > 0)
			{
				foreach (var userInfo in UserInfoList)
				{
					GUILayout.BeginHorizontal();
					
					if (GUILayout.Button("出力", GUILayout.MinWidth(100), GUILayout.MaxWidth(100), GUILayout.MinHeight(20)))
					{
						// The click only records the ID. The confirmation opens further down, and
						// later GUI passes switch to the dialog screen.
						SearchUserOutputExcelUserId = userInfo.UserId;
					}
					
					GUILayout.TextField(userInfo.UserId.ToString(), GUILayout.MinWidth(200), GUILayout.MaxWidth(200));
					GUILayout.TextField(userInfo.UserName, GUILayout.MinWidth(200), GUILayout.MaxWidth(200));
					GUILayout.TextField(userInfo.EmailAddress, GUILayout.MinWidth(200), GUILayout.MaxWidth(200));
					GUILayout.TextField(userInfo.AccountPassword, GUILayout.MinWidth(200), GUILayout.MaxWidth(200));
					GUILayout.TextField(userInfo.UpdateDateStr, GUILayout.MinWidth(200), GUILayout.MaxWidth(200));
					
					GUILayout.EndHorizontal();
				}
			}
			
			GUILayout.EndScrollView();
		}
		
		// Both dialog buttons reset the ID to -1. Without that, the check would reopen the dialog
		// on the next pass of this tab.
		if (SearchUserOutputExcelUserId > 0)
		{
			setCheckMessage("ユーザ検索", "ID : " + SearchUserOutputExcelUserId.ToString() + " のユーザ情報をExcel出力しますか？", "YES", () =>
			{
				outputSearchUserInfoExcel(SearchUserOutputExcelUserId);
				SearchUserOutputExcelUserId = -1;
			}, "NO", () =>
			{
				NowStep = ManageSteps.UseManage;
				SearchUserOutputExcelUserId = -1;
			});
		}
	}
	
	/// <summary>
	/// Asks the server to create an Excel file for one user ID and shows the outcome. No file is
	/// written by this client.
	/// </summary>
	void outputSearchUserInfoExcel(long userId)
	{
		NowStep = ManageSteps.Wait;
		
		client.command.Manage.createUserInfoExcel((handle) =>
		{
			if (handle.code == 0)
			{
				setCheckMessage("ユーザ検索", "Excel出力に成功しました。", "OK", () =>
				{
					NowStep = ManageSteps.UseManage;
				});
			}
			else
			{
				setCheckMessage("ユーザ検索", "Excel出力に失敗しました。", "OK", () =>
				{
					NowStep = ManageSteps.UseManage;
				});
			}
		}, userId);
	}
	
	private string targetUserNickname = string.Empty;
	
	/// <summary>
	/// Server setup and test commands. They send requests without a Wait screen or dialog and only
	/// log on callback, so results appear in the console log alone.
	/// </summary>
	private void drawUseManageOthers()
	{
		ScrollPos = GUILayout.BeginScrollView(ScrollPos);
		
		GUILayout.Space(30);
		
		GUILayout.Label("※ サーバ作業者以外は使用しないでください ※");
		
		GUILayout.Space(30);
		
		if (GUILayout.Button("Manage.registerInitialShardMap"))
		{
			client.command.Manage.registerInitialShardMap((handle) =>
			{
				Debug.Log("Manage.registerInitialShardMap SUCCESS");
			});
		}
		
		if (GUILayout.Button("Manage.createDummyWorldRecord => 294 (FirstMusic)"))
		{
			client.command.Manage.createDummyWorldRecord((handle) =>
			{
				Debug.Log("Manage.createDummyWorldRecord SUCCESS");
			}, 294);
		}
		
		if (GUILayout.Button("Manage.createDummyWorldRecord => 7 (SecondMusic)"))
		{
			client.command.Manage.createDummyWorldRecord((handle) =>
			{
				Debug.Log("Manage.createDummyWorldRecord SUCCESS");
			}, 7);
		}
		
		GUILayout.Space(10);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Target User's Nickname", rightLabelStyle);
		// Kept across server changes, because clearManageParameter does not reset this field.
		targetUserNickname = GUILayout.TextArea(targetUserNickname);
		GUILayout.EndHorizontal();
		
		if (GUILayout.Button("Manage.CreateAllMissionRecord"))
		{
			client.command.Manage.createAllMissionRecord((handle) =>
			{
				Debug.Log("Manage.CreateAllMissionRecord SUCCESS");
			}, targetUserNickname);
		}
		
		GUILayout.Space(10);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Add IP Address", rightLabelStyle);
		// Starts empty after each server choice, because clearManageParameter resets it.
		AddIPAddress = GUILayout.TextArea(AddIPAddress);
		GUILayout.EndHorizontal();
		
		if (GUILayout.Button("Manage.SetMaintenanceIgnoreIPAddress"))
		{
			client.command.Manage.setMaintenanceIgnoreIPAddress((handle) =>
			{
				Debug.Log("Manage.SetMaintenanceIgnoreIPAddress SUCCESS");
			}, AddIPAddress);
		}
		
		GUILayout.Space(10);
		
		if (GUILayout.Button("Manage.ResetPassword => sample@mail.example, SampleUser, sample"))
		{
			// Sends the three fixed values shown in the button caption.
			client.command.Manage.resetPassword((handle) =>
			{
				Debug.Log("Manage.ResetPassword SUCCESS");
			}, "sample@mail.example", "SampleUser", "sample");
		}
		
		GUILayout.EndScrollView();
	}
	
	private string AddIPAddress { get; set; }
	
	/// <summary>
	/// Releases what Start and Awake opened, in reverse order: the sequence first, then the system
	/// bridge.
	/// </summary>
	void OnDestroy()
	{
		SEQ.seq.seq_close();
		SystemBridgeCS.Close();
		Debug.Log("CLOSE");
	}
	
	/// <summary>
	/// Inspector switches for a manual uninstall. Both must be ticked for it to run.
	/// </summary>
	public bool DoUninstall = false;
	public bool DoUninstallSafeButton = false; 
	
	/// <summary>
	/// OnDrawGizmos runs in the editor, so ticking both switches in the Inspector triggers the
	/// uninstall without entering play mode.
	/// </summary>
	void OnDrawGizmos()
	{
		if ( DoUninstall ) 
		{
			if ( DoUninstallSafeButton )
			{
				// Both switches are cleared before deleting, so one uninstall runs per time both
				// are ticked.
				DoUninstall = DoUninstallSafeButton = false;
				
				// Set All Clear.
				PlayerPrefs.DeleteAll();
				AssetControl.Uninstall();
				Debug.Log( "UNINSTALLED" );
			}
			
		}
		else
		{
			// Ticking only the safe switch does nothing and is undone, so it cannot stay armed
			// waiting for DoUninstall.
			if ( DoUninstallSafeButton ) DoUninstallSafeButton = false;
		}
	}
}
