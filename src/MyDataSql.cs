/*
 * Loads the rows of one MySQL table whose given column equals a value into an in-memory DataTable
 * keyed on Email. Callers can then read, add, change or delete rows by that key, and each change
 * is written straight back through the same data adapter. The constructor records success in
 * DataOK and any error text in TipMsg. The other methods also report problems through TipMsg and
 * return false or null when the load left no table.
 */
using System;
using System.Data;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace SyriNix
{
    public class MyDataSql
    {
        private bool dataOK;
        private string tipMsg;
        private int tblRows;
        private MySqlDataAdapter mdap;
        private DataTable tbl;

        public bool DataOK
        {
            get { return dataOK; }
        }

        public string TipMsg
        {
            get { return tipMsg; }
        }

        public int TblRows
        {
            get { return tblRows; }
        }

        public MyDataSql(string connStr, string header, string value, bool act = false)
        {
            tipMsg = string.Empty;
            // The column name is wrapped in backticks with inner backticks doubled, while the
            // value travels as a parameter compared as CHAR.
            string column = "`" + (header ?? string.Empty).Replace("`", "``") + "`";
            string cmdText = @"SELECT * FROM data_auto WHERE " + column + "=CAST(@Value AS CHAR);";
            using (MySqlConnection msc = new MySqlConnection(connStr))
            {
                // act switches the query to the data_actu table; otherwise data_auto is read.
                if (act)
                {
                    cmdText = @"SELECT * FROM data_actu WHERE " + column + "=CAST(@Value AS CHAR);";
                }
                using (MySqlCommand mscmd = msc.CreateCommand())
                {
                    mscmd.CommandText = cmdText;
                    mscmd.Parameters.Add(new MySqlParameter("@Value", value));
                    try
                    {
                        mdap = new MySqlDataAdapter(mscmd);
                        DataSet ds = new DataSet();
                        mdap.Fill(ds, "tblData");
                        tbl = ds.Tables["tblData"];
                        // Email becomes the primary key so Rows.Find works; duplicate Email values
                        // make this throw, and the catch leaves DataOK false.
                        tbl.PrimaryKey = new DataColumn[] { tbl.Columns["Email"] };
                        tblRows = tbl.Rows.Count;
                        dataOK = true;
                    }
                    catch (Exception ex)
                    {
                        tipMsg = ex.Message;
                        dataOK = false;
                    }
                    finally
                    {
                        msc.Close();
                    }
                }
            }
        }

        public bool MyAdd(string prikey, List<string[]> ls)
        {
            if (tbl == null)
            {
                tipMsg = "No Data!";
                return false;
            }
            DataRow row = tbl.Rows.Find(prikey);
            if (row == null)
            {
                DataRow drnew = tbl.NewRow();
                // Each array holds a column name at index 0 and its value at index 1; an unknown
                // column name throws instead of returning false.
                foreach (string[] str in ls)
                {
                    drnew[str[0]] = str[1];
                }
                tbl.Rows.Add(drnew);
            }
            else
            {
                row.BeginEdit();
                foreach (string[] str in ls)
                {
                    row[str[0]] = str[1];
                }
                row.EndEdit();
            }
            return UpData();
        }

        public string MyQuery(string prikey, string key)
        {
            if (tbl == null)
            {
                tipMsg = "No Data!";
                return null;
            }
            DataRow row = tbl.Rows.Find(prikey);
            if (row == null)
            {
                // A missing row yields the text MysqlWrong rather than null, so it can be told
                // apart from a missing table; a DBNull cell comes back as an empty string.
                return "MysqlWrong";
            }
            return row[key].ToString();
        }

        public bool MyDel(string prikey)
        {
            if (tbl == null)
            {
                tipMsg = "No Data!";
                return false;
            }
            DataRow row = tbl.Rows.Find(prikey);
            if (row != null)
            {
                // Delete only marks the row; UpData sends the DELETE and then accepts the change.
                row.Delete();
                return UpData();
            }
            else
            {
                tipMsg = "Row2Del Not Found!";
                return false;
            }
        }

        private bool UpData()
        {
            try
            {
                // Creating the builder attaches it to the adapter, which then derives INSERT,
                // UPDATE and DELETE commands from the SELECT and the key column.
                new MySqlCommandBuilder(mdap);
                DataTable tbChanged = tbl.GetChanges();
                // GetChanges returns null when nothing changed, and that counts as success with no
                // round trip; AcceptChanges afterwards stops the same rows being sent again.
                if (tbChanged != null)
                {
                    mdap.Update(tbChanged);
                    tbl.AcceptChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                tipMsg = ex.Message;
                return false;
            }
        }

        public List<string[]> MyList(List<string[]> ls, string key, string value)
        {
            // Appends a column and value pair in the shape MyAdd expects and returns the same
            // list, so calls can be chained.
            string[] str = new string[2] { key, value };
            ls.Add(str);
            return ls;
        }
    }
}
