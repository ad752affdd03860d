/*
 * Wraps a single SQLite connection to a Record2.db file that holds EntityRecord rows of time,
 * name, value and an optional area. The constructor only builds the connection string. Nothing
 * touches the file until open() connects and creates the table. Insert, InsertTran and selectTimes
 * do nothing until open() succeeds. Every query goes through the private select(SQLiteCommand),
 * which refills the shared ReturnData list, so callers read that property after each query. Errors
 * are written to the trace and not rethrown. DbBackPath must be called before backtoDB so that a
 * timestamped backup target exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;

namespace SQLiteOperate
{
    public class VOCSqlite
    {
        /// <summary>
        /// Stays null until a query's reader first opens, and each later query replaces its
        /// contents.
        /// </summary>
        public List<ReturnType> ReturnData { get; private set; }

        private SQLiteConnection conn = null;
        private String dbPath = null;
        private string dbpathback { get; set; }
        /// <summary>
        /// Set true only after open() connects and the table exists; Insert, InsertTran and
        /// selectTimes skip their work while it is false.
        /// </summary>
        private bool isopen = false;
        public VOCSqlite(string path)
        {
            // An empty path leaves dbPath null, so open() later returns false without connecting.
            if (String.IsNullOrEmpty(path)) 
                return;
            // For example, the path C:\data gives "Data Source =C:\data\Record2.db".
            this.dbPath = string.Format("Data Source ={0}\\Record2.db",path);
        }

        public void DbBackPath(string path)
        {
            dbpathback = path;
            // A null or empty path falls back to the process's current directory.
            if (dbpathback == "" || dbpathback == null)
            {
                dbpathback = Environment.CurrentDirectory;
            }
            // The name is only precise to the minute, so two calls in the same minute produce the
            // same file name.
            dbpathback = string.Format("Data Source ={0}\\cemsRecord{1}.db", dbpathback, DateTime.Now.ToString("yyyyMMddHHmm"));
        }


        public void backtoDB()
        {
            try
            {

                // Relies on DbBackPath having set dbpathback. If it is null, the failure is caught
                // and traced here.
                using (SQLiteConnection backup = new SQLiteConnection(dbpathback))
                {
                    backup.Open();
                    // Copies all pages of the main database (-1) in one step into the backup
                    // connection's main database. This needs open() to have set conn.
                    conn.BackupDatabase(backup, "main", "main", -1, null, 0);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(ex);
            }
        }

        public bool open()
        {
            try
            {
                if (string.IsNullOrEmpty(dbPath))
                {
                    return false;
                }
                conn = new SQLiteConnection(this.dbPath);
                conn.Open();
                // The table is created only on first use. The id autoincrements, so inserts pass
                // null for it, and area is the only nullable column.
                string sql = "CREATE TABLE IF NOT EXISTS EntityRecord(id integer PRIMARY KEY autoincrement ,time datatime not null, name varchar(20) not null, value double not null,area double);";
                SQLiteCommand cmd = new SQLiteCommand(sql, conn);

                cmd.ExecuteNonQuery();
                this.isopen = true;
            }
            catch (Exception ex)
            {
                this.isopen = false;
                System.Diagnostics.Trace.WriteLine(ex);
            }
            // Returns false if connecting or creating the table threw.
            return isopen;
        }


        /// <summary>
        /// Returns the rows affected, which is 1 on success, or 0 when the database is not open or
        /// an error occurs. Area is stored as NULL.
        /// </summary>
        public int Insert(string time, string name, double value)
        {
            try
            {
                if (isopen)
                {
                    SQLiteCommand cmd = new SQLiteCommand(conn);
                    // The null first value lets SQLite assign the autoincrement id.
                    cmd.CommandText = "INSERT INTO EntityRecord VALUES(null, @time, @name, @value, null)";
                    cmd.Parameters.AddWithValue("@time", time);
                    cmd.Parameters.AddWithValue("@name", name);
                    cmd.Parameters.AddWithValue("@value", value);
                    return cmd.ExecuteNonQuery();
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                return 0;
            }
        }

        /// <summary>
        /// Stores the batch in one transaction; returns the rows stored, 0 when the batch is lost.
        /// </summary>
        public int InsertTran(List<TranType> data)
        {
            SQLiteTransaction sqlTran = null;
            try
            {
                // An empty list or a closed database returns 0 without starting a transaction. A
                // null list throws here, is caught, and yields 0.
                if (data.Count > 0 && isopen)
                {
                    // One transaction for the whole batch keeps the inserts fast and
                    // all-or-nothing; on an exception it is rolled back.
                    sqlTran = conn.BeginTransaction();
                    SQLiteCommand cmd = new SQLiteCommand(conn);
                    cmd.Transaction = sqlTran;
                    cmd.CommandText = "insert into EntityRecord values(@id,@time, @name, @value,@area)";
                    for (int i = 0; i < data.Count; i++)
                    {
                        cmd.Parameters.AddRange(new[] {
                new SQLiteParameter("@id",null),
                new SQLiteParameter("@time",data[i].Time),
                new SQLiteParameter("@name",data[i].name),
                new SQLiteParameter("@value",data[i].value),
                new SQLiteParameter("@area",data[i].area)});
                        cmd.ExecuteNonQuery();
                    }
                    sqlTran.Commit();
                    // Reports the input count rather than summing what ExecuteNonQuery returned.
                    return data.Count;
                }
                return 0;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                if (sqlTran != null)
                    sqlTran.Rollback();
                return 0;
            }
        }

        /// <summary>
        /// Runs raw SQL text on conn. Its columns must come in EntityRecord order for the reader
        /// below to map them.
        /// </summary>
        public void select(string cmdstr)
        {
            select(new SQLiteCommand(cmdstr, conn));
        }

        private void select(SQLiteCommand cmd)
        {


            try
            {
                // The reader opens before the list is touched, so a query that fails to start
                // leaves the previous ReturnData as it was.
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (ReturnData == null)
                    ReturnData = new List<ReturnType>();
                else
                    ReturnData.Clear();

                while (reader.Read())
                {
                    ReturnType r = new ReturnType();
                    // Column positions are fixed as 0 id, 1 time, 2 name, 3 value and 4 area,
                    // matching select *.
                    r.id = reader.GetInt32(0);
                    r.Time = reader.GetString(1);
                    r.name = reader.GetString(2);
                    r.value = reader.GetDouble(3);
                    // A NULL area, as Insert writes it, reads back as 0.
                    r.area = reader.IsDBNull(4) ? 0 : reader.GetDouble(4);
                    ReturnData.Add(r);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }


        }

        public void clearDB()
        {
            // Removes every row but keeps the table. The AUTOINCREMENT counter is not reset, so
            // new ids continue from the old maximum.
            this.execute("delete from EntityRecord");
        }

        /// <summary>
        /// Returns the rows affected, or 0 on error. It does not check isopen and uses conn
        /// directly.
        /// </summary>
        public int execute(String cmdstr)
        {
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(conn);
                cmd.CommandText = cmdstr;
                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                return 0;
            }

        }

        public void selectTimes(string start, string end)
        {
            if (isopen)
            {
                // datetime() normalises both bounds to 'YYYY-MM-DD HH:MM:SS' text, and BETWEEN
                // then compares strings inclusively. Stored times match only if they use that same
                // format.
                SQLiteCommand cmd = new SQLiteCommand("select * from EntityRecord  where time between datetime(@start) and datetime(@end)", conn);
                cmd.Parameters.AddWithValue("@start", start);
                cmd.Parameters.AddWithValue("@end", end);
                select(cmd);
            }

        }

        public void select(string start, string end, string name)
        {
            // Uses the same inclusive window as selectTimes, narrowed to one exact name. Unlike
            // selectTimes, it does not check isopen.
            SQLiteCommand cmd = new SQLiteCommand("select * from EntityRecord  where name=@name and time between datetime(@start) and datetime(@end)", conn);
            cmd.Parameters.AddWithValue("@start", start);
            cmd.Parameters.AddWithValue("@end", end);
            cmd.Parameters.AddWithValue("@name", name);
            select(cmd);
        }

        public void selectid(int id)
        {
            // Because id is an int, formatting it into the SQL yields only digits.
            string cmdstr = String.Format("select * from EntityRecord  where id={0}", id);
            select(cmdstr);
        }

        public void close()
        {
            try
            {
                this.conn.Close();
                // isopen is cleared only if Close succeeds.
                isopen = false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }
    }
}
