using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using QuavaRa;


namespace EvteRa
{
    public partial class EvteRa : ServiceBase
    {
        private Thread mainthread;
        private DataSet fileData;

        public EvteRa()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // Polling runs on its own thread so OnStart can return to the service control
                // manager.
                mainthread = new Thread(new ThreadStart(Listener));
                mainthread.Start();
                fileData = XmlTools.Instance.ReadXmlaFile();
            }
            catch (Exception e)
            {
                
            }
        }

        protected override void OnStop()
        {
            try
            {
                fileData = null;
                mainthread.Abort();
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(e.Message, EventLogEntryType.Error);
            }
        }

        private  void Listener()
        {
            while (true)
            {
                try
                {
                    // Reloaded every pass, so changes to the list apply without restarting.
                    fileData = XmlTools.Instance.ReadXmlaFile();
                    if (fileData != null && fileData.Tables.Count > 0 && fileData.Tables[0].Rows.Count>0)
                    {
                       for(int i=0;i<fileData.Tables[0].Rows.Count;i++)
                       {
                           try
                           {
                               // Column 0 is the guarded path; column 1 names its copy under data\
                               // beside the executable.
                               string filepath = fileData.Tables[0].Rows[i][0].ToString();
                               if (File.Exists(filepath))
                               {
                                   DateTime filetime = File.GetLastWriteTime(filepath);
                                   // Column 3 holds the recorded write time; any difference, earlier
                                   // or later, triggers a restore.
                                   DateTime time = DateTime.Parse(fileData.Tables[0].Rows[i][3].ToString());
                                   int result = DateTime.Compare(filetime, time);
                                   if (result != 0)
                                   {
                                       // Cleared first, because overwriting a read-only target makes
                                       // File.Copy throw.
                                       File.SetAttributes(filepath, System.IO.FileAttributes.Normal);
                                       File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", fileData.Tables[0].Rows[i][1].ToString()), filepath,true);
                                       File.SetAttributes(filepath, System.IO.FileAttributes.ReadOnly);
                                       // Column 2 counts restores as text, e.g. "4" becomes "5"; saved
                                       // immediately.
                                       fileData.Tables[0].Rows[i][2] = (int.Parse(fileData.Tables[0].Rows[i][2].ToString()) + 1).ToString();
                                       XmlTools.Instance.WriteXmlFile(fileData);
                                   }
                               }
                               else
                               {
                                   // No target exists here, so no attribute reset is needed before
                                   // copying.
                                   File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", fileData.Tables[0].Rows[i][1].ToString()), filepath, true);
                                   File.SetAttributes(filepath, System.IO.FileAttributes.ReadOnly);
                                   fileData.Tables[0].Rows[i][2] = (int.Parse(fileData.Tables[0].Rows[i][2].ToString()) + 1).ToString();
                                   XmlTools.Instance.WriteXmlFile(fileData);
                                   //防止文件被删除，重新复制文件
                               }
                           }
                           catch(Exception e)
                           {
                               // A row that fails is skipped for this pass; the rows after it are still checked.
                           }
                       }
                    }
                }
                catch(Exception e)
                {
                    
                }
                // Outside the try, so a pass that fails still waits before the next one.
                Thread.Sleep(5000);
            }
        }
    }
}
