/*
 * Sends management requests: getting and setting the maintenance state and the IP addresses let
 * through it, converting, importing and versioning master data and reading it back, searching and
 * exporting users, item messages, dummy records, the initial shard map and password resets. Each
 * static method wraps its callback in a lambda and builds a Hashtable of its own fields only, or
 * an empty one. It hands the table to the shared client with the controller name Manage, its
 * action name and the class timeout, and returns the NetworkHandler it gets back. The response
 * reaches the caller only through the callback, which may be null.
 */
using NetworkHandler = Client.NetworkHandler;
using System;
using System.Collections;

namespace com.quaretra.project.client.command
{
    /// <summary>
    /// Management requests of the admin tool. Like KPI, they send no user id or access token,
    /// and they pass an extra null after the callback.
    /// </summary>
    public class Manage : ICommand
    {
        /// <summary>
        /// Conversion and import of the masters can take minutes on the server; it is passed as
        /// the last argument of every request in this class.
        /// </summary>
        private const float Manage_API_Time_Out = 600f;

        /// <summary>
        /// Holds no state; all methods are static and share ICommand's client.
        /// </summary>
        public Manage() : base()
        {
        }

        /// <summary>
        // メンテナンス状態取得
        /// </summary>
        public static NetworkHandler getMaintenanceState(Action<NetworkHandler> callback)
        {
            // Calls with no fields still pass an empty Hashtable rather than null, so every
            // request in this class hands the client a table.
            return client.request((NetworkHandler handle) =>
            {
                // A null callback skips only this call; the request and the returned handler are
                // unaffected.
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "GetMaintenanceState",
            new Hashtable(), Manage_API_Time_Out);
        }

        /// <summary>
        // メンテナンス状態設定
        /// </summary>
        public static NetworkHandler setMaintenanceState(Action<NetworkHandler> callback, bool isMaintenance)
        {
            // isMaintenance goes as a bool under IsMaintenance; getMaintenanceState is the
            // matching read.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "SetMaintenanceState",
            new Hashtable(){
                {"IsMaintenance", isMaintenance},
            }, Manage_API_Time_Out);
        }

        /// <summary>
        // ストレージのExcelからマスタデータをコンバート
        /// </summary>
        public static NetworkHandler convertMasterDataFromExcel(Action<NetworkHandler> callback)
        {
            // Sends an empty table, so the call carries nothing beyond its action name and
            // timeout.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "ConvertMasterDataFromExcel",
            new Hashtable(), Manage_API_Time_Out);
        }

        /// <summary>
        // コンバート済みマスタデータのインポート
        /// </summary>
        public static NetworkHandler importMasterData(Action<NetworkHandler> callback)
        {
            // This class does not chain the import after the conversion; each method sends on its
            // own, and any order between them is left to the caller.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "ImportMasterData",
            new Hashtable(), Manage_API_Time_Out);
        }

        /// <summary>
        // マスタバージョン取得
        /// </summary>
        public static NetworkHandler getMasterVersion(Action<NetworkHandler> callback)
        {
            // The version comes back inside the handler's response; nothing here parses it.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "GetMasterVersion",
            new Hashtable(), Manage_API_Time_Out);
        }

        /// <summary>
        // マスタバージョン更新
        /// </summary>
        public static NetworkHandler changeMasterVersion(Action<NetworkHandler> callback, int masterVersion)
        {
            // masterVersion is an int sent under MasterVersion, the same key that
            // getAllMasterNames and getMasterData use.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "ChangeMasterVersion",
            new Hashtable(){
                {"MasterVersion", masterVersion},
            }, Manage_API_Time_Out);
        }

        /// <summary>
        // マスタ名一覧
        /// </summary>
        public static NetworkHandler getAllMasterNames(Action<NetworkHandler> callback, int masterVersion)
        {
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "GetAllMasterNames",
            new Hashtable(){
                {"MasterVersion", masterVersion},
            }, Manage_API_Time_Out);
        }

        /// <summary>
        // マスタデータ (offset から count 件)
        /// </summary>
        public static NetworkHandler getMasterData(Action<NetworkHandler> callback, int masterVersion, string masterName, int offset, int count)
        {
            // Offset and count go through unchecked: offset 200 and count 50 send exactly Offset
            // 200 and Count 50, and a zero or negative value is sent as it is.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "GetMasterData",
            new Hashtable(){
                {"MasterVersion", masterVersion},
                {"MasterName", masterName},
                {"Offset", offset},
                {"Count", count},
            }, Manage_API_Time_Out);
        }

        /// <summary>
        // アイテム付与メッセージ
        /// </summary>
        public static NetworkHandler addItemMessage(Action<NetworkHandler> callback, string userName, string subject, string description, int itemType, int quantity)
        {
            // itemType and quantity are plain ints, and the recipient is named by UserName, not by
            // an id.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "AddItemMessage",
            new Hashtable(){
                {"UserName", userName},
                {"Subject", subject},
                {"Description", description},
                {"ItemType", itemType},
                {"Quantity", quantity},
            }, Manage_API_Time_Out);
        }

        /// <summary>
        // ユーザ検索
        /// </summary>
        public static NetworkHandler searchUser(Action<NetworkHandler> callback, string userId, string userName, string emailAddress)
        {
            // All three search fields are sent, null ones included, since a Hashtable accepts null
            // values.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "SearchUser",
            new Hashtable(){
                {"UserId", userId},
                {"UserName", userName},
                {"EmailAddress", emailAddress},
            }, Manage_API_Time_Out);
        }

        /// <summary>
        // ユーザ情報Excel出力
        /// </summary>
        public static NetworkHandler createUserInfoExcel(Action<NetworkHandler> callback, long userId)
        {
            // Here UserId is a long, whereas searchUser sends a string under the same key; each
            // table carries whatever type it was given.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "CreateUserInfoExcel",
            new Hashtable(){
                {"UserId", userId},
            }, Manage_API_Time_Out);
        }

        /// <summary>
        // 初期シャードマップ登録
        /// </summary>
        public static NetworkHandler registerInitialShardMap(Action<NetworkHandler> callback)
        {
            // Sends an empty table, like the other calls that take no fields.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "RegisterInitialShardMap",
            new Hashtable(), Manage_API_Time_Out);
        }

        /// <summary>
        // ダミーワールドレコード作成
        /// </summary>
        public static NetworkHandler createDummyWorldRecord(Action<NetworkHandler> callback, int musicCode)
        {
            // The only field is MusicCode, sent as an int.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "CreateDummyWorldRecord",
            new Hashtable(){
                {"MusicCode", musicCode},
            }, Manage_API_Time_Out);
        }

        /// <summary>
        // 全ミッションレコード作成
        /// </summary>
        public static NetworkHandler createAllMissionRecord(Action<NetworkHandler> callback, string userName)
        {
            // Names the user by UserName, as addItemMessage does.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "CreateAllMissionRecord",
            new Hashtable(){
                {"UserName", userName},
            }, Manage_API_Time_Out);
        }

        /// <summary>
        // メンテナンス中も接続できるIPアドレスの追加
        /// </summary>
        public static NetworkHandler setMaintenanceIgnoreIPAddress(Action<NetworkHandler> callback, string ipAddress)
        {
            // Sends one address per call, as the string given; nothing here checks its format.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "SetMaintenanceIgnoreIPAddress",
            new Hashtable(){
                {"IPAddress", ipAddress},
            }, Manage_API_Time_Out);
        }

        /// <summary>
        // パスワードリセット
        /// </summary>
        public static NetworkHandler resetPassword(Action<NetworkHandler> callback, string emailAddress, string userName, string password)
        {
            // The email address, user name and password are sent exactly as given, with no check
            // made here.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "Manage", "ResetPassword",
            new Hashtable(){
                {"EmailAddress", emailAddress},
                {"UserName", userName},
                {"Password", password},
            }, Manage_API_Time_Out);
        }
    }
}
