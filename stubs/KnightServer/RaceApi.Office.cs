using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using Newtonsoft.Json.Linq;

namespace KnightServer
{
    /// <summary>Work plan, horses, withdrawals, activity photos, reports and the dashboard.</summary>
    public partial class RaceApi
    {
        DateTime Day(Req r, string key)
        {
            return (r.Date(key) ?? DateTime.Today).Date;
        }

        /// <summary>Paid online orders and the till's synchronised orders created in [start, end).</summary>
        IEnumerable<Tuple<string, decimal, bool>> Sales(DateTime start, DateTime end)
        {
            var online = store.onlineOrders.Where(o => (int)o["payment_status"] == 2 && (DateTime)o["create_on"] >= start && (DateTime)o["create_on"] < end)
                .Select(o => Tuple.Create((string)o["ordertitle"], (decimal)o["payedAmount"], (bool)o["refunded"]));
            var till = store.orders.Values.Where(o => (DateTime)o["create_on"] >= start && (DateTime)o["create_on"] < end)
                .SelectMany(o => ((JArray)o["projects"]).Select(p => Tuple.Create((string)p["project_name"], (decimal)p["pay_amount"], (int)o["orderStatus"] == 4)));
            return online.Concat(till).ToList();
        }

        void AddOffice()
        {
            Add("GetWorkPlan", r => new { status = 1, datas = store.workPlans.Where(w => ((DateTime)w["appointTime"]).Date == Day(r, "date")).OrderBy(w => (DateTime)w["appointTime"]) });
            Add("EditWorkPlan", r =>
            {
                var when = r.Date("appointDate");
                if (when == null) return Server.Fail(-1, "时间错误");
                var plan = r.Int("id") == 0 ? new JObject { ["id"] = J.NextId(store.workPlans), ["type"] = 0, ["title"] = "工作计划" } : store.workPlans.FirstOrDefault(w => (int)w["id"] == r.Int("id"));
                if (plan == null) return Server.Fail(-1, "计划不存在");
                var m = store.members.FirstOrDefault(p => p.mobile == r["mobile"]);
                plan["appointTime"] = when.Value;
                plan["mobile"] = r["mobile"];
                plan["userId"] = m?.id ?? 0;
                plan["userName"] = m?.nickname ?? "";
                plan["coach"] = r["coach"];
                plan["horse"] = r["horse"];
                plan["remark"] = r["remark"];
                if (r.Int("id") == 0) store.workPlans.Add(plan);
                return new { status = 1 };
            });
            Add("WorkPlanWord", r =>
            {
                var rows = store.workPlans.Where(w => ((DateTime)w["appointTime"]).Date == Day(r, "date")).OrderBy(w => (DateTime)w["appointTime"])
                    .Select(w => string.Format("{0:HH:mm} {1} {2} 教练:{3} 马匹:{4} {5}", (DateTime)w["appointTime"], w["userName"], w["mobile"], w["coach"], w["horse"], w["remark"]));
                return Docx(new[] { Day(r, "date").ToString("yyyy-MM-dd") + " 工作计划" }.Concat(rows));
            });

            Add("UpdateHorseRidingStatus", r =>
            {
                var h = store.horses.FirstOrDefault(p => (int)p["id"] == r.Int("horseid"));
                if (h == null) return Server.Fail(-1, "马匹不存在");
                h["ridingStatus"] = r.Int("ridingStatus");
                h["ridingStartTime"] = r.Int("ridingStatus") == 1 ? (JToken)DateTime.Now : JValue.CreateNull();
                return new { status = 1 };
            });

            Add("WithDrawCashList", r =>
            {
                var list = store.withdrawals.OrderByDescending(w => (DateTime)w["applicantTime"]).ToList();
                return new { status = 1, totalCount = list.Count, datas = Server.Page(list, r.Int("page", 1), r.Int("pageSize", 10)) };
            });
            Add("WithDrawCashCommit", r =>
            {
                var value = r.Dec("value");
                if (value <= 0 || value > store.race.balance) return Server.Fail(-1, "提现金额超出可提现余额");
                store.race.balance -= value;
                store.withdrawals.Add(JObject.FromObject(new { id = J.NextId(store.withdrawals), value, remark = r["remark"], raceid = store.race.id, applicantid = r.Staff.id, applicantname = r.Staff.realName, applicantTime = DateTime.Now, status = 0 }));
                return new { status = 1, message = "提现申请已提交" };
            });

            Add("ActivityImageList", r =>
            {
                var list = store.images.Where(i => (r.Date("startTime") == null || (DateTime)i["create_time"] >= r.Date("startTime")) && (r.Date("endTime") == null || (DateTime)i["create_time"] <= r.Date("endTime")))
                    .OrderByDescending(i => (DateTime)i["create_time"]).ToList();
                return new { status = 1, totalCount = list.Count, datas = Server.Page(list, r.Int("pageIndex", 1), r.Int("pageSize", 20)) };
            });
            Add("DeleteActivityImage", r =>
            {
                var ids = (r["ids"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                foreach (var i in store.images.Where(i => ids.Contains((int)i["id"]))) store.files.Remove((string)i["file_path"]);
                return new { status = 1, data = store.images.RemoveAll(i => ids.Contains((int)i["id"])) };
            });
            Add("UploadActivityImage", r =>
            {
                var file = Multipart(r, "Filedata");
                if (file == null || file.Length == 0) return Server.Fail(-1, "没有收到图片");
                var id = J.NextId(store.images);
                var path = "activity/" + id + ".jpg";
                store.files[path] = Convert.ToBase64String(file);
                store.images.Add(JObject.FromObject(new { id, raceid = store.race.id, file_path = path, add_time = DateTime.Now, create_time = DateTime.Now, iscover = false }));
                return new { status = 1, message = path };
            });

            Add("AccountInfo", r =>
            {
                var sales = Sales(Day(r, "startDate"), Day(r, "endDate"));
                return new
                {
                    status = 1,
                    data = new
                    {
                        totalAmount = sales.Where(s => !s.Item3).Sum(s => s.Item2),
                        complatedOrderCount = sales.Count(s => !s.Item3),
                        refundOrderCount = sales.Count(s => s.Item3),
                        ordercounts = sales.GroupBy(s => s.Item1).Select(g => new { name = g.Key, count = g.Count() }),
                        projects = sales.GroupBy(s => s.Item1).Select(g => new { name = g.Key, count = g.Count() }),
                    }
                };
            });
            Add("AccountInfo_New", r =>
            {
                var sales = Sales(Day(r, "startDate"), Day(r, "endDate"));
                return new { status = 1, data = new { orderCount = sales.GroupBy(s => s.Item1).Select(g => new { name = g.Key, value = g.Count() }), orderValue = sales.GroupBy(s => s.Item1).Select(g => new { name = g.Key, value = g.Sum(s => s.Item2) }) } };
            });
            Add("AccountInfoDetailList", r =>
            {
                DateTime start = Day(r, "startDate"), end = Day(r, "endDate");
                var online = store.onlineOrders.Where(o => (int)o["payment_status"] == 2 && (DateTime)o["create_on"] >= start && (DateTime)o["create_on"] < end).ToList();
                return new
                {
                    status = 1,
                    data = new
                    {
                        consumeOrders = online.Where(o => (int)o["typeid"] != 32).Select(o => new { orderid = o["id"], ordertitle = o["ordertitle"], trade_no = o["ordercode"], payment_status = (bool)o["refunded"] ? "已退款" : "已支付", totalValue = o["payedAmount"], cashValue = o["payedAmount"], projects = new[] { o["ordertitle"] } }),
                        rechargeOrders = online.Where(o => (int)o["typeid"] == 32).Select(o => new { trade_no = o["ordercode"], price = o["price"], rechargeValue = o["rechargeValue"], cashValue = o["payedAmount"], username = o["username"], mobile = o["mobile"] }),
                        raceBalancePayouts = new object[0],
                        commissionCharges = new object[0],
                        accountStatementRaceIncomes = new object[0],
                        offlineOrders = store.orders.Values.Where(o => (DateTime)o["create_on"] >= start && (DateTime)o["create_on"] < end).Select(o => new { creator = o["creator"], create_on = o["create_on"], price = o["price"], pay_amount = o["pay_amount"], real_amount = o["real_amount"], projects = o["projects"].Select(p => (string)p["project_name"]) }),
                        presentApplications = store.withdrawals.Where(w => (DateTime)w["applicantTime"] >= start && (DateTime)w["applicantTime"] < end).Select(w => new { id = w["id"], applicantTime = ((DateTime)w["applicantTime"]).ToString("yyyy-MM-dd HH:mm"), applicantname = w["applicantname"], value = w["value"], realValue = w["value"] }),
                    }
                };
            });
            Add("AccountExcel", r =>
            {
                var start = Day(r, "date");
                if (r.Int("mode") != 0) start = new DateTime(start.Year, start.Month, 1);
                var sales = Sales(start, r.Int("mode") != 0 ? start.AddMonths(1) : start.AddDays(1));
                return Xlsx(new[] { new[] { "项目", "金额", "状态" } }.Concat(sales.Select(s => new[] { s.Item1, s.Item2.ToString("0.00"), s.Item3 ? "已退款" : "已完成" })));
            });
            Add("GetMonthKPI", r =>
            {
                var month = new DateTime(Day(r, "date").Year, Day(r, "date").Month, 1);
                var sales = Sales(month, month.AddMonths(1)).Where(s => !s.Item3).Sum(s => s.Item2);
                return new { status = 1, data = new { totalAmount = sales, kpi = store.race.kpi, undoneAmount = Math.Max(0, store.race.kpi - sales), percentage = store.race.kpi == 0 ? 0 : (int)(sales * 100 / store.race.kpi), canSet = true, dayAmounts = new object[0] } };
            });
            Add("UpdateMonthKPI", r =>
            {
                if (r.Dec("value") <= 0) return Server.Fail(-1, "目标金额错误");
                store.race.kpi = r.Dec("value");
                return new { status = 1 };
            });

            Add("GetMainDetails", r =>
            {
                var today = store.courseBooks.Where(b => ((DateTime)b["appointmentDate"]).Date == DateTime.Today).ToList();
                return new
                {
                    status = 1,
                    data = new
                    {
                        courseCounts = today.GroupBy(b => (string)b["title"]).Select(g => new { vipAppointmentCourseTitle = g.Key, count = g.Count().ToString() }),
                        totalCourseCount = today.Count,
                        totalStudentCount = today.Select(b => (int)b["studentid"]).Distinct().Count(),
                        canUseCourseCount = today.Count(b => (int)b["status"] == 1),
                        currentTimeRange = today.Select(b => (string)b["timeRange"]).FirstOrDefault() ?? "",
                        currentStudentCount = today.Count(b => (int)b["status"] == 1),
                    }
                };
            });
            Add("TodayCoachSchedule", r => new { status = 1, datas = store.coaches.Select(c => CoachDay(c, DateTime.Today)) });
            Add("DailyCoachBooks", r => new { status = 1, datas = store.coaches.Select(c => new { accountid = c["accountid"], nickname = c["nickname"], headurl = c["headurl"], times = Books(c, Day(r, "date")).Select(b => new { timeKey = (string)b["timeid"], timeRange = b["timeRange"], timeid = b["timeid"], bookItem = new { id = b["id"], realname = b["realname"], avatar = b["avatar"] } }) }) });
            Add("MonthCourseSchedule", r =>
            {
                var month = new DateTime(Day(r, "date").Year, Day(r, "date").Month, 1);
                return new
                {
                    status = 1,
                    datas = Enumerable.Range(0, DateTime.DaysInMonth(month.Year, month.Month)).Select(d => month.AddDays(d)).Select(d =>
                    {
                        var books = store.courseBooks.Where(b => ((DateTime)b["appointmentDate"]).Date == d).ToList();
                        return new { date = d, unFinishedCourseCount = books.Count(b => (int)b["status"] == 1), finishedCourseCount = books.Count(b => (int)b["status"] == 2), canceledCourseCount = books.Count(b => (int)b["status"] == 3), cancellationCourseCount = books.Count(b => (int)b["status"] == 4) };
                    })
                };
            });
            Add("GetAuthorCode", r => new { status = 1, data = new { code = store.race.authorCode } });
        }

        IEnumerable<JObject> Books(JObject coach, DateTime day)
        {
            return store.courseBooks.Where(b => (int)b["accountid"] == (int)coach["accountid"] && ((DateTime)b["appointmentDate"]).Date == day);
        }

        object CoachDay(JObject c, DateTime day)
        {
            var books = Books(c, day).ToList();
            return new
            {
                accountid = c["accountid"], nickname = c["nickname"], headurl = c["headurl"], grade = c["grade"], appointmentPrice = c["appointmentPrice"],
                todayCourseCount = books.Count, unFinishedCourseCount = books.Count(b => (int)b["status"] == 1), finishedCourseCount = books.Count(b => (int)b["status"] == 2),
                canceledCourseCount = books.Count(b => (int)b["status"] == 3), cancellationCourseCount = books.Count(b => (int)b["status"] == 4),
                bookItems = books.GroupBy(b => (string)b["title"]).Select(g => new { vipAppointmentCourseTitle = g.Key, count = g.Count() }),
            };
        }

        /// <summary>The bytes of the named part of a multipart/form-data body.</summary>
        static byte[] Multipart(Req r, string field)
        {
            var boundary = "--" + r.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None).Last().Trim('"');
            var text = Encoding.GetEncoding("ISO-8859-1").GetString(r.Body);
            foreach (var part in text.Split(new[] { boundary }, StringSplitOptions.None))
            {
                var head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (head < 0 || !part.Substring(0, head).Contains("name=\"" + field + "\"")) continue;
                var body = part.Substring(head + 4);
                if (body.EndsWith("\r\n")) body = body.Substring(0, body.Length - 2);
                return Encoding.GetEncoding("ISO-8859-1").GetBytes(body);
            }
            return null;
        }

        static byte[] Zip(Dictionary<string, string> parts)
        {
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
                    foreach (var p in parts)
                        using (var w = new StreamWriter(zip.CreateEntry(p.Key).Open(), new UTF8Encoding(false)))
                            w.Write(p.Value);
                return ms.ToArray();
            }
        }

        const string Xml = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>";
        const string Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        /// <summary>A Word document, one paragraph per line.</summary>
        static byte[] Docx(IEnumerable<string> lines)
        {
            return Zip(new Dictionary<string, string>
            {
                { "[Content_Types].xml", Xml + "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>" },
                { "_rels/.rels", Xml + "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + Rel + "/officeDocument\" Target=\"word/document.xml\"/></Relationships>" },
                { "word/document.xml", Xml + "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>" + string.Concat(lines.Select(l => "<w:p><w:r><w:t xml:space=\"preserve\">" + SecurityElement.Escape(l) + "</w:t></w:r></w:p>")) + "</w:body></w:document>" },
            });
        }

        /// <summary>An Excel workbook with one sheet of text cells.</summary>
        static byte[] Xlsx(IEnumerable<string[]> rows)
        {
            return Zip(new Dictionary<string, string>
            {
                { "[Content_Types].xml", Xml + "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>" },
                { "_rels/.rels", Xml + "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + Rel + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>" },
                { "xl/workbook.xml", Xml + "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"" + Rel + "\"><sheets><sheet name=\"账目\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>" },
                { "xl/_rels/workbook.xml.rels", Xml + "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + Rel + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>" },
                { "xl/worksheets/sheet1.xml", Xml + "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" + string.Concat(rows.Select(row => "<row>" + string.Concat(row.Select(c => "<c t=\"inlineStr\"><is><t>" + SecurityElement.Escape(c) + "</t></is></c>")) + "</row>")) + "</sheetData></worksheet>" },
            });
        }
    }
}
