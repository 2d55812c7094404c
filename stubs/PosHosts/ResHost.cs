// Stand-in for the MICROS 3700 RES POS API (a POS server): posts checks into the same SQLite database
// the SQL Anywhere stand-in reads, so the check queries find them. Tenders become 'T' details of the
// check; closing a check is left to the POS (the database).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CalvoLin.Micros3700.ResPosApi;
using Mono.Data.Sqlite;

namespace PosHosts
{
    class ResHost
    {
        private readonly string connectionString;
        private readonly Soap soap;
        private readonly object dbLock = new object();

        public ResHost(string db, string seed)
        {
            if (!File.Exists(db) && seed != null)
            {
                using (var conn = Open("Data Source=" + db))
                using (var cmd = new SqliteCommand(File.ReadAllText(seed), conn))
                    cmd.ExecuteNonQuery();
            }
            connectionString = "Data Source=" + db;
            soap = new Soap("http://127.0.0.1:80/resposapiweb/", "res", Handle);
        }

        public void Start()
        {
            soap.Start();
        }

        private static SqliteConnection Open(string connectionString)
        {
            var conn = new SqliteConnection(connectionString);
            conn.Open();
            return conn;
        }

        private static object Scalar(SqliteConnection conn, string sql, params object[] values)
        {
            using (var cmd = new SqliteCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                return cmd.ExecuteScalar();
            }
        }

        private XElement Handle(XElement call)
        {
            switch (call.Name.LocalName)
            {
                case "PostTransaction":
                case "AddToExistingCheck":
                    return Post(call);
                // Every other operation throws here, whereas the RES POS API also answers calls
                // such as CalculateTransactionTotals and GetOpenChecks.
                default:
                    throw new NotSupportedException(call.Name.LocalName + " is not served by this stand-in");
            }
        }

        private XElement Post(XElement call)
        {
            var check = Soap.Read<ResPosAPI_GuestCheck>(call, "pGuestCheck");
            var items = Soap.Read<ResPosAPI_MenuItem[]>(call, "ppMenuItems") ?? new ResPosAPI_MenuItem[0];
            var serviceCharge = Soap.Read<ResPosAPI_SvcCharge>(call, "pServiceChg");
            var discount = Soap.Read<ResPosAPI_Discount>(call, "pSubTotalDiscount");
            var tender = Soap.Read<ResPosAPI_TmedDetailItem>(call, "pTmedDetail")?.TmedObjectNum ?? 0;
            var tenderAmount = call.Descendants(call.Name.Namespace + "TmedPartialPayment").Select(e => Amount(e.Value)).FirstOrDefault();
            var isNew = call.Name.LocalName.StartsWith("Post");

            lock (dbLock)
            using (var conn = Open(connectionString))
            using (var transaction = conn.BeginTransaction())
            {
                if (isNew)
                {
                    check.CheckSeq = Convert.ToInt32(Scalar(conn, "select ifnull(max(chk_seq), 0) + 1 from chk_dtl"));
                    check.CheckNum = 2000 + check.CheckSeq;
                    Scalar(conn, "insert into chk_dtl values (@p0, @p1, @p2, @p3, (select rvc_seq from rvc_def where obj_num = @p4), 'T', @p5, null, 0, 0, 0, 0)",
                        check.CheckSeq, check.CheckNum, check.CheckID, check.CheckOrderType, check.CheckRevenueCenterObjectNum, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else if (Scalar(conn, "select count(*) from chk_dtl where chk_seq = @p0", check.CheckSeq).ToString() == "0")
                {
                    throw new InvalidOperationException("Check " + check.CheckSeq + " does not exist");
                }

                var transSeq = Convert.ToInt32(Scalar(conn, "select ifnull(max(trans_seq), 0) + 1 from trans_dtl"));
                Scalar(conn, "insert into trans_dtl values (@p0, @p1, (select emp_seq from emp_def where obj_num = @p2))", transSeq, check.CheckSeq, check.CheckEmployeeObjectNum);
                decimal subtotal = 0;
                int dtl = 0;
                foreach (var item in items)
                {
                    var parent = ++dtl;
                    subtotal += AddDetail(conn, transSeq, parent, null, item.MenuItem);
                    foreach (var condiment in item.Condiments ?? new ResPosAPI_MenuItemDefinition[0])
                        subtotal += AddDetail(conn, transSeq, ++dtl, parent, condiment);
                }
                // The discount value is always subtracted as an amount. RES instead reads
                // DiscAmountOrPercent as a percentage for percent-type discounts.
                if (discount != null && discount.DiscObjectNum > 0)
                    subtotal -= Amount(discount.DiscAmountOrPercent);
                var svc = serviceCharge != null && serviceCharge.SvcChgObjectNum > 0 ? Amount(serviceCharge.SvcChgAmountOrPercent) : 0;
                Scalar(conn, "update chk_dtl set sub_ttl = sub_ttl + @p0, auto_svc_ttl = auto_svc_ttl + @p1 where chk_seq = @p2", subtotal, svc, check.CheckSeq);
                if (tender > 0 && !isNew)
                    Scalar(conn, "insert into v_dtl values (@p0, @p1, 'T')", check.CheckSeq, transSeq);
                else
                    Scalar(conn, "insert into v_dtl values (@p0, @p1, 'M')", check.CheckSeq, transSeq);
                transaction.Commit();

                // This stub computes no tax. The total adds only whatever tax_ttl the row already
                // holds, whereas RES taxes the posted items itself.
                var total = Convert.ToDecimal(Scalar(conn, "select sub_ttl + tax_ttl + auto_svc_ttl + other_svc_ttl from chk_dtl where chk_seq = @p0", check.CheckSeq));
                var totals = new ResPosAPI_TotalsResponse()
                {
                    TotalsSubTotal = Convert.ToDecimal(Scalar(conn, "select sub_ttl from chk_dtl where chk_seq = @p0", check.CheckSeq)).ToString("F2"),
                    TotalsTotalDue = (total - tenderAmount).ToString("F2"),
                    TotalsAutoSvcChgTotals = svc.ToString("F2")
                };
                return Soap.Response(call, new[] { Soap.Write(call, "pGuestCheck", check) }
                    .Concat(Soap.Echo(call, "ppMenuItems", "ppComboMeals", "pServiceChg", "pSubTotalDiscount", "pTmedDetail"))
                    .Concat(new[] { Soap.Write(call, "pTotalsResponse", totals) }).ToArray());
            }
        }

        private decimal AddDetail(SqliteConnection conn, int transSeq, int dtl, int? parent, ResPosAPI_MenuItemDefinition item)
        {
            var miSeq = Scalar(conn, "select mi_seq from mi_def where obj_num = @p0", item.MiObjectNum);
            if (miSeq == null)
                throw new InvalidOperationException("Menu item " + item.MiObjectNum + " is not defined");
            var level = item.MiMenuLevel > 0 ? item.MiMenuLevel : 1;
            var price = !string.IsNullOrWhiteSpace(item.MiOverridePrice) ? Amount(item.MiOverridePrice)
                : Amount((Scalar(conn, "select Preset_Amt_" + Math.Min(level, 10) + " from mi_def_rpt where menuitem_number = @p0", item.MiObjectNum) ?? "0").ToString());
            Scalar(conn, "insert into mi_dtl values (@p0, @p1, @p2, @p3, null, @p4, @p5, @p6)", transSeq, dtl, miSeq, level, price, parent, parent == null ? "F" : "T");
            if (!string.IsNullOrWhiteSpace(item.MiReference))
                Scalar(conn, "insert into ref_dtl values (@p0, @p1, @p2)", transSeq, dtl, item.MiReference);
            if (item.ItemDiscount != null && item.ItemDiscount.DiscObjectNum > 0)
                price -= Amount(item.ItemDiscount.DiscAmountOrPercent);
            return price;
        }

        private static decimal Amount(string text)
        {
            decimal value;
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
