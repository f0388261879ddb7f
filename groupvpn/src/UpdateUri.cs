using System;
using System.Reflection;
using System.Xml.Linq;
using SBCommon;

namespace groupvpn
{
    /// <summary>
    /// The update notice at Constants.update_url: an XML document whose root holds one element
    /// for each of version, downloadurl, message and messageurl.
    /// </summary>
    public static class UpdateUri
    {
        public static Version version = new Version(0, 0, 0);
        public static string downloadurl = "";
        public static string messageurl = "";
        public static string message = "";

        /// <summary>
        /// True when the notice names a version newer than the running app.
        /// </summary>
        public static bool IsNeedUpdate
        {
            get { return version > Assembly.GetExecutingAssembly().GetName().Version; }
        }

        /// <summary>
        /// A failed fetch is logged and leaves message empty.
        /// </summary>
        public static void LoadData()
        {
            try
            {
                XElement root = XDocument.Load(Constants.update_url).Root;
                version = new Version((string)root.Element("version"));
                downloadurl = (string)root.Element("downloadurl");
                messageurl = (string)root.Element("messageurl");
                message = (string)root.Element("message") ?? "";
            }
            catch (Exception e)
            {
                message = "";
                SystemLog.WriteLine(e);
            }
        }
    }
}
