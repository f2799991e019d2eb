/*
 * Loads and saves a DataSet as an XML file in the application's base directory through one shared
 * instance, keeping the last DataSet read or written in a field. Both methods lock that instance,
 * so reads and writes run one at a time.
 */
using System;
namespace QuavaRa
{
   public class XmlTools
    {
        private static XmlTools instance = new XmlTools();
        private System.Data.DataSet xmlDataSet = null;
        public static XmlTools Instance
        {
            get
            { if (instance == null)
                {
                    instance = new XmlTools();
                }
                return instance;
            }
        }
        public System.Data.DataSet ReadXmlaFile()
        {
            lock (Instance)
            {
                // A fresh DataSet per read keeps rows from an earlier read from merging in.
                xmlDataSet = new System.Data.DataSet();
                xmlDataSet.ReadXml(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalrirexData.xml"));
                return xmlDataSet;
            }
        }
        public void WriteXmlFile(System.Data.DataSet newDataSet)
        {
            lock (Instance)
            {
                newDataSet.WriteXml(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalrirexData.xml"));
                // Set only after the write succeeds, so a failed write leaves the previous DataSet
                // stored.
                xmlDataSet = newDataSet;
            }
        }
   }
}
