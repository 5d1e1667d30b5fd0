using System;
using System.Data;
using System.Data.Odbc;

namespace POSMySQL
{
    public class CDBUtil
    {
        public DataTable List(string szSQL, OdbcConnection conn)
        {
            return List(szSQL, conn, null);

        } // End List.


        /// <summary>
        /// Fills a DataTable with the result of the query. An OdbcException is not caught here, so
        /// it reaches the caller.
        /// </summary>
        public DataTable List(string szSQL, OdbcConnection conn, OdbcTransaction dbTrans)
        {
            DataTable dtb = new DataTable();

            using (OdbcCommand cmd = new OdbcCommand(szSQL, conn, dbTrans))
            {
                OdbcDataAdapter adapter = new OdbcDataAdapter(cmd);
                adapter.Fill(dtb);
            }

            return dtb;

        } // End List.


        public int sqlExecute(string szSQL, OdbcConnection conn)
        {
            using (OdbcCommand cmd = new OdbcCommand(szSQL, conn))
            {
                return cmd.ExecuteNonQuery();
            }

        } // End sqlExecute.
    }
}
