using System;
using System.IO;
using DbUtilsModule;

namespace POSMySQL.POSControl
{
    public class Log
    {
        /// <summary>
        /// Appends the text as one line to DbUtils.szLogFileName when DbUtils.bSaveLog is set. A file
        /// already larger than DbUtils.lLogFileSize kilobytes is started anew.
        /// </summary>
        public static void WriteLog(string szText)
        {
            if (DbUtils.bSaveLog == false)
                return;

            FileInfo fileInfo = new FileInfo(DbUtils.szLogFileName);
            bool bAppend = !(fileInfo.Exists && fileInfo.Length > DbUtils.lLogFileSize * 1024);

            using (StreamWriter sw = new StreamWriter(DbUtils.szLogFileName, bAppend))
            {
                sw.WriteLine(szText);
            }

        } // End WriteLog.
    }
}
