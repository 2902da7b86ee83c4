/*
 * Stores the venue record, its other payment types and the project list in the local database,
 * each method using its own short-lived context. RaceInfo is kept as a single row read with
 * SingleOrDefault. InsertOrUpdate brings the payment types in line with the given array, and
 * UpdateProject replaces the whole project table inside one transaction. The work-time methods
 * expect the RaceInfo row to exist already.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace DAL
{
    public class RaceInfoManage
    {
        public static void InsertOrUpdate(int id, string name, string mobile, Model.OtherPayType[] otherPayTypes)
        {
            using (DataContext.BaseEntities db = DataContext.BaseEntities.Create())
            {
                DataContext.RaceInfo oldObj = db.RaceInfo.SingleOrDefault();
                if (oldObj == null)
                {
                    db.RaceInfo.Add(new DataContext.RaceInfo
                    {
                        id = id,
                        name = name,
                        mobile = mobile
                    });
                }
                else
                {
                    // id is not the key (pid is), so a new venue id is simply stored.
                    oldObj.id = id;
                    oldObj.name = name;
                    oldObj.mobile = mobile;

                }
                // The venue row is saved before the payment types are synced, so a failure while
                // syncing them still leaves the new venue data saved.
                db.SaveChanges();
                DataContext.OtherPayType[] payTypes = db.OtherPayType.ToArray();
                int[] oldIds = payTypes.Select(p => p.id).ToArray();
                // ToDictionary throws on a null array, or on two entries with the same id, before
                // any payment type is changed.
                Dictionary<int, Model.OtherPayType> datas = otherPayTypes.ToDictionary(p => p.id);
                // For example, stored ids {1,2} and incoming ids {2,3}: this loop renames 2 and
                // removes 1, and the loop below adds 3.
                foreach (var p in payTypes) 
                {
                    if (datas.ContainsKey(p.id))
                        p.name = datas[p.id].name;
                    else
                        db.OtherPayType.Remove(p);
                }
                // oldIds was captured before the removals, so only ids that were not stored before
                // are added.
                foreach (var p in datas.Where(p => !oldIds.Contains(p.Key)))
                {
                    db.OtherPayType.Add(new DataContext.OtherPayType { id = p.Value.id, name = p.Value.name });
                }
                db.SaveChanges();
            }
        }
        public static void UpdateWorkStartTime()
        {
            using (DataContext.BaseEntities db = DataContext.BaseEntities.Create())
            {
                DataContext.RaceInfo info = db.RaceInfo.SingleOrDefault();
                // Only the first call on each calendar day sets the start time; later calls that
                // day return without saving. Throws NullReferenceException if no RaceInfo row
                // exists.
                if (info.workStartTime.HasValue && info.workStartTime.Value.Date == DateTime.Today) return;
                info.workStartTime = DateTime.Now;
                db.SaveChanges();
            }
        }
        public static void UpdateWorkEndTime(DateTime time)
        {
            using (DataContext.BaseEntities db = DataContext.BaseEntities.Create())
            {
                DataContext.RaceInfo info = db.RaceInfo.SingleOrDefault();
                // Overwritten on every call, unlike the start time.
                info.workEndTime = time;
                db.SaveChanges();
            }
        }
        public static DataContext.RaceInfo GetRaceInfo()
        {
            using (DataContext.BaseEntities db = DataContext.BaseEntities.Create())
            {
                // Returns null when no row exists; raceInfo in KnightRaceRequest then retries on
                // its next read.
                return db.RaceInfo.SingleOrDefault();
            }
        }
        public static void UpdateProject(Model.Cash_Projects[] datas)
        {
            using (DataContext.BaseEntities db = DataContext.BaseEntities.Create())
            using (var trans = db.Database.BeginTransaction())
            {
                DataContext.Projects[] projects = db.Projects.ToArray();
                foreach (var p in projects)
                    db.Projects.Remove(p);
                // Old rows are deleted and saved before the inserts so re-added ids do not clash
                // with the rows being removed; both are committed together, so a failed insert
                // keeps the old rows.
                db.SaveChanges();
                // A null subItems is stored as an empty string; every other field is copied as
                // given.
                foreach (var p in datas)
                {
                    db.Projects.Add(new DataContext.Projects
                    {
                        id = p.id,
                        parentid = p.parentid,
                        name = p.name,
                        minutes = p.minutes,
                        price = p.price,
                        subItems = p.subItems ?? "",
                        type = p.type,
                        discountable = p.discountable,
                        maxBalanceRate = p.maxBalanceRate,
                        limitOneself = p.limitOneself
                    });
                }
                db.SaveChanges();
                trans.Commit();
            }
        }
        public static DataContext.OtherPayType[] GetOtherTypes()
        {
            using (DataContext.BaseEntities db = DataContext.BaseEntities.Create())
            {
                return db.OtherPayType.ToArray();
            }
        }
    }
}
