/*
 * Sends the reporting requests of the "KPI" group through an overload of client.request that takes
 * an extra null argument and a timeout. These cover totals, month or year listings and spreadsheet
 * reports for several measures. Unlike the other command classes, none of these requests attaches
 * Client.userObjectID or Client.accessToken; the body carries only the target date parts. Each
 * measure comes as a triple: a Sum call taking year, month and day (year and month for monthly
 * sales), a Get call, and a Create...Excel call with the same date parts as its Get call. No
 * response is parsed here, so the callback gets the raw handle.
 */
using NetworkHandler = Client.NetworkHandler;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;

namespace com.quaretra.project.client.command
{
    /// <summary>
    /// No instance state; the only member besides the static methods is the shared timeout
    /// constant.
    /// </summary>
    public class KPI : ICommand
    {
        /// <summary>
        /// Passed as the last argument of all eighteen requests below, so changing it changes the
        /// limit for every KPI call at once. Its unit is whatever client.request expects.
        /// </summary>
        private const float KPI_API_Time_Out = 600f;

        public KPI() : base()
        {
        }

        /// <summary>
        // 总계算
        /// </summary>
        public static NetworkHandler sumIUU(Action<NetworkHandler> callback, int targetYear, int targetMonth, int targetDay)
        {
            // Year, month and day go out as separate ints with no range check here, so an
            // out-of-range value such as month 13 reaches the server unchanged.
            return client.request((NetworkHandler handle) =>
            {
                // As everywhere in this file, the callback is optional and receives only the
                // handle; any figures must be read from the handle by the caller.
                if (callback != null)
                {
                    callback(handle);
                }

            }, null, false, "KPI", "SumIUU", 
            new Hashtable(){
                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},
                {"TargetDay", targetDay},
            }, KPI_API_Time_Out);
        }

        /// <summary>
        // IUU情報
        /// </summary>
        public static NetworkHandler getIUU(Action<NetworkHandler> callback, int targetYear, int targetMonth)
        {
            // Sends only year and month; there is no TargetDay key.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }

            }, null, false, "KPI", "GetIUU",
            new Hashtable(){
                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},

            }, KPI_API_Time_Out);
        }

        /// <summary>
        // IUU확장리포트
        /// </summary>
        public static NetworkHandler createIUUExcel(Action<NetworkHandler> callback, int targetYear, int targetMonth)
        {
            // Uses the same date parts as getIUU; the report comes back only through the handle
            // given to the callback.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }

            }, null, false, "KPI", "CreateIUUExcel",
            new Hashtable(){

                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},

            }, KPI_API_Time_Out);
        }

        /// <summary>
        //DAU총계산
        /// </summary>
        public static NetworkHandler sumDAU(Action<NetworkHandler> callback, int targetYear, int targetMonth, int targetDay)
        {
            // Same three-key body as sumIUU; among the Sum requests that take a day, only the
            // action name differs.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "KPI", "SumDAU",
            new Hashtable(){

                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},
                {"TargetDay", targetDay}
            }, KPI_API_Time_Out);
        }

        /// <summary>
        //DAU정보
        /// </summary>
        public static NetworkHandler getDAU(Action<NetworkHandler> callback, int targetYear, int targetMonth)
        {
            // Sends year and month only, matching getIUU; a month of 0 or 13 is not caught on this
            // side.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "KPI", "GetDAU",
            new Hashtable(){
                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},

            }, KPI_API_Time_Out);
        }

        /// <summary>
        //DAU확장리포트
        /// </summary>
        public static NetworkHandler createDAUExcel(Action<NetworkHandler> callback, int targetYear, int targetMonth)
        {
            // Spreadsheet request for the same month that getDAU reads; the two carry identical
            // bodies and differ only in the action name.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "KPI", "CreateDAUExcel",
            new Hashtable(){

                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},

            }, KPI_API_Time_Out);
        }

        /// <summary>
        // 구매UU총계산
        /// </summary>
        public static NetworkHandler sumPurchaseUU(Action<NetworkHandler> callback, int targetYear, int targetMonth, int targetDay)
        {
            // Sends year, month and day; the purchase figures use the same body as SumIUU and
            // SumDAU.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "KPI", "SumPurchaseUU",
            new Hashtable(){
                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},
                {"TargetDay", targetDay},
            }, KPI_API_Time_Out);
        }

        /// <summary>
        // 구매UU정보
        /// </summary>
        public static NetworkHandler getPurchaseUU(Action<NetworkHandler> callback, int targetYear, int targetMonth)
        {
            // Month-level read for purchase figures, with no TargetDay key.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "KPI", "GetPurchaseUU",
            new Hashtable(){

                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},

            }, KPI_API_Time_Out);
        }

        /// <summary>
        // 구매UU확장리포트
        /// </summary>
        public static NetworkHandler createPurchaseUUExcel(Action<NetworkHandler> callback, int targetYear, int targetMonth)
        {
            // Spreadsheet report for purchase figures, bound to year and month like the Get call
            // before it.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "KPI", "CreatePurchaseUUExcel",
            new Hashtable(){

                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},

            }, KPI_API_Time_Out);
        }

        /// <summary>
        // 일매출합계산
        /// </summary>
        public static NetworkHandler sumDailySales(Action<NetworkHandler> callback, int targetYear, int targetMonth, int targetDay)
        {
            // Day-level total for sales; the day is sent as given, with no check against the
            // length of the month.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }

            }, null, false, "KPI", "SumDailySales",
            new Hashtable(){
                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},
                {"TargetDay", targetDay},
            }, KPI_API_Time_Out);
        }

        /// <summary>
        // 일매출정보
        /// </summary>
        public static NetworkHandler getDailySales(Action<NetworkHandler> callback, int targetYear, int targetMonth)
        {
            // Reads sales for a whole month, so TargetDay is left out.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "KPI", "GetDailySales",
            new Hashtable(){
                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},
            }, KPI_API_Time_Out);
        }

        /// <summary>
        // 일매출확장리포트
        /// </summary>
        public static NetworkHandler createDailySalesExcel(Action<NetworkHandler> callback, int targetYear, int targetMonth)
        {
            // Report over the same year and month as getDailySales.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "KPI", "CreateDailySalesExcel",
            new Hashtable(){

                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},

            }, KPI_API_Time_Out);
        }

        /// <summary>
        // 월매출합계산
        /// </summary>
        public static NetworkHandler sumMonthlySales(Action<NetworkHandler> callback, int targetYear, int targetMonth)
        {
            // Unlike the other Sum calls, this one takes no day; the total is requested for a year
            // and month.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }

            }, null, false, "KPI", "SumMonthlySales",
            new Hashtable(){
                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},
            }, KPI_API_Time_Out);
        }

        /// <summary>
        // 월매출정보
        /// </summary>
        public static NetworkHandler getMonthlySales(Action<NetworkHandler> callback, int targetYear)
        {
            // Only TargetYear is sent; this is the one Get call without a month.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "KPI", "GetMonthlySales",
            new Hashtable(){
                {"TargetYear", targetYear},
            }, KPI_API_Time_Out);
        }

        /// <summary>
        // 월매출확장리포트
        /// </summary>
        public static NetworkHandler createMonthlySalesExcel(Action<NetworkHandler> callback, int targetYear)
        {
            // Takes the year alone, like getMonthlySales, while every other Create...Excel call
            // also sends a month.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "KPI", "CreateMonthlySalesExcel",
            new Hashtable(){

                {"TargetYear", targetYear},

            }, KPI_API_Time_Out);
        }

        /// <summary>
        // MUSICINFO총계산
        /// </summary>
        public static NetworkHandler sumMusicInfo(Action<NetworkHandler> callback, int targetYear, int targetMonth, int targetDay)
        {
            // Back to the three-part date, with the same body as sumIUU.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }

            }, null, false, "KPI", "SumMusicInfo",
            new Hashtable(){
                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},
                {"TargetDay", targetDay},
            }, KPI_API_Time_Out);
        }

        /// <summary>
        // MUSICINFO
        /// </summary>
        public static NetworkHandler getMusicInfo(Action<NetworkHandler> callback, int targetYear, int targetMonth)
        {
            // Sends year and month only, like the other month-level Get calls.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "KPI", "GetMusicInfo",
            new Hashtable(){
                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},
            }, KPI_API_Time_Out);
        }

        /// <summary>
        // MUSICINFO확장리포트
        /// </summary>
        public static NetworkHandler createMusicInfoExcel(Action<NetworkHandler> callback, int targetYear, int targetMonth)
        {
            // Like the others, this last report only forwards the handle and leaves
            // handle.isSucceed for the callback to check.
            return client.request((NetworkHandler handle) =>
            {
                if (callback != null)
                {
                    callback(handle);
                }
            }, null, false, "KPI", "CreateMusicInfoExcel",
            new Hashtable(){

                {"TargetYear", targetYear},
                {"TargetMonth", targetMonth},

            }, KPI_API_Time_Out);
        }
    }
}
