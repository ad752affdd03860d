/*
 * Drives VOCSqlite from start to finish on one folder. It opens the database, batch-inserts three
 * rows, queries them by time range, looks one up by the id that query returned, backs the database
 * up and clears it. Each query leaves its rows in db.ReturnData, and the next query replaces them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SQLiteOperate;

namespace Examples
{
    /// <summary>
    /// Opens Record2.db in the folder given, batch-inserts a few rows, prints them by time range
    /// and by id, backs the database up beside it and clears the table.
    /// </summary>
    static class SqliteExample
    {
        public static int Run(string folder)
        {
            VOCSqlite db = new VOCSqlite(folder);
            if (!db.open())
            {
                Console.WriteLine("cannot open " + folder);
                return 1;
            }
            DateTime now = DateTime.Now;
            List<TranType> rows = new List<TranType>();
            for (int i = 0; i < 3; i++)
            {
                // Row i is stamped i minutes before now, so the values 1.5, 2.5 and 3.5, with
                // areas 15000, 15100 and 15200, all fall inside the ten-minute window queried
                // below.
                rows.Add(new TranType { Time = now.AddMinutes(-i).ToString("yyyy-MM-dd HH:mm:ss"), name = "CH4", value = 1.5 + i, area = 15000 + 100 * i });
            }
            db.InsertTran(rows);

            db.selectTimes(now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss"), now.ToString("yyyy-MM-dd HH:mm:ss"));
            Console.WriteLine("by time:");
            foreach (ReturnType r in db.ReturnData)
            {
                Console.WriteLine("  {0}\t{1}\t{2}\t{3}\t{4}", r.id, r.Time, r.name, r.value, r.area);
            }
            int id = db.ReturnData[0].id;
            db.selectid(id);
            Console.WriteLine("by id {0}: {1} {2}", id, db.ReturnData[0].name, db.ReturnData[0].value);

            db.DbBackPath(folder);
            db.backtoDB();
            // The backup is found by its cemsRecord prefix in the same folder the database lives
            // in.
            foreach (string backup in Directory.GetFiles(folder, "cemsRecord*.db"))
            {
                Console.WriteLine("backup: " + backup);
            }

            db.clearDB();
            db.select("select * from EntityRecord");
            Console.WriteLine("rows after clear: {0}", db.ReturnData.Count);
            db.close();
            return 0;
        }
    }
}
