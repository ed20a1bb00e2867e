// The KPI reports, their Excel exports and the daily aggregations, over the rows under "KPI" in data.json.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public sealed class KPIController
    {
        private readonly JObject state;

        public KPIController(JObject state)
        {
            this.state = state;
        }

        public Reply GetIUU(JObject request) { return Report(request, "IUU", false); }
        public Reply GetDAU(JObject request) { return Report(request, "DAU", false); }
        public Reply GetPurchaseUU(JObject request) { return Report(request, "PurchaseUU", false); }
        public Reply GetDailySales(JObject request) { return Report(request, "DailySales", true); }
        public Reply GetMonthlySales(JObject request) { return Report(request, "MonthlySales", true); }
        public Reply GetMusicInfo(JObject request) { return Report(request, "MusicInfo", false); }

        public Reply CreateIUUExcel(JObject request) { return Export(request, "IUU"); }
        public Reply CreateDAUExcel(JObject request) { return Export(request, "DAU"); }
        public Reply CreatePurchaseUUExcel(JObject request) { return Export(request, "PurchaseUU"); }
        public Reply CreateDailySalesExcel(JObject request) { return Export(request, "DailySales"); }
        public Reply CreateMonthlySalesExcel(JObject request) { return Export(request, "MonthlySales"); }
        public Reply CreateMusicInfoExcel(JObject request) { return Export(request, "MusicInfo"); }

        public Reply SumIUU(JObject request) { return Aggregate(request); }
        public Reply SumDAU(JObject request) { return Aggregate(request); }
        public Reply SumPurchaseUU(JObject request) { return Aggregate(request); }
        public Reply SumDailySales(JObject request) { return Aggregate(request); }
        public Reply SumMonthlySales(JObject request) { return Aggregate(request); }
        public Reply SumMusicInfo(JObject request) { return Aggregate(request); }

        /// <summary>The rows of the requested month, or of the requested year where no month is sent.</summary>
        private JObject[] Rows(JObject request, string report)
        {
            int year = (int)request["TargetYear"];
            int? month = (int?)request["TargetMonth"];
            return state["KPI"][report].Cast<JObject>()
                .Where(row => (int)row["Year"] == year && (month == null || (int)row["Month"] == month))
                .ToArray();
        }

        private Reply Report(JObject request, string report, bool withTotal)
        {
            var rows = Rows(request, report);
            var result = new JObject
            {
                { "Get" + report + "List", new JArray(rows.Select(row => new JObject { { "Context", row["Context"].ToString(Formatting.None) } })) }
            };
            if (withTotal)
            {
                result.Add("TotalSales", rows.Sum(row => (long)row["Context"]["04_Sales"]));
            }
            return Reply.Ok(result);
        }

        private Reply Export(JObject request, string report)
        {
            return Rows(request, report).Length > 0 ? Reply.Ok() : Reply.Fail(Codes.NoData);
        }

        /// <summary>An aggregation runs for a finished day only; the monthly one is sent without a day.</summary>
        private Reply Aggregate(JObject request)
        {
            var day = new DateTime((int)request["TargetYear"], (int)request["TargetMonth"], (int?)request["TargetDay"] ?? 1);
            return day < DateTime.Today ? Reply.Ok() : Reply.Fail(Codes.NotFinished);
        }
    }
}
