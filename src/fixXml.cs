namespace FixXml
{
	using System;
	using System.Xml;
	using System.IO;
	using Microsoft.Win32;

	/// <summary>
	/// This file will be used to change the helpIDPath value in Web.config file and the helpIDPath will be assigned 
	/// directly
	/// which means the application could find resource file by itself .
	/// </summary>
  internal class FixXml
    {
        /// <summary>
        /// Never assigned anywhere in this class; paths come from the registry through
        /// getInstallPath and logPath instead.
        /// </summary>
        private string InstallDir = "";

        /// <summary>
        /// Sets every helpIDPath attribute on menu elements under the pageFormat section to txt.
        /// Any load, parse or save failure is caught, logged and printed, so the caller never sees
        /// an exception and moves on to the next file.
        /// </summary>
        public void FixFile(string filename, string txt)
        {

            XmlDocument myXmlFile = new XmlDocument();
            LogWrite("Start to write to  "+ filename + "file. Info is"+ txt);
            try
            {
                myXmlFile.Load(filename);
                //Get all menu element from xml file
                XmlNodeList myMenuNodes = myXmlFile.SelectNodes("//configuration/minonex.wvh//pageFormat//menu");
                //Go through all menu
                foreach (XmlNode node in myMenuNodes)
                {
                    //Go through all attributes
                    foreach (XmlAttribute myXmlAttrib in node.Attributes)
                    {
                        //if the attribute name is helpIDPath, change the attribute to the needed value.
                        if (myXmlAttrib.Name == "helpIDPath")
                        {
                            // Only existing attributes are rewritten; a menu without helpIDPath
                            // gets none added. An empty txt leaves the attribute present with an
                            // empty value.
                            myXmlAttrib.Value = txt;
                        }
                    }
                }
                // Set after Load, so it only affects how Save writes the document.
                myXmlFile.PreserveWhitespace = false;
                myXmlFile.Save(filename);
                LogWrite("Writed to " + filename + "file.Info is" + txt);
            }
            catch (System.Xml.XmlException e)
            {
                Console.WriteLine("File {0},{1}", filename, e.Message);
                LogWrite("Error during write to " + filename + ",error is " + e.Message);
            }
            catch (System.Exception e)
            {
                Console.WriteLine("File {0},{1}", filename, e.Message);
                LogWrite("Error during write to " + filename + ",error is " + e.Message);
            }



        }
        public void LogWrite(string info)
        {
            // Appends to installhelp.log and creates it when absent. This runs outside FixFile's
            // try, so a missing registry key or an unwritable log folder throws to the installer.
            System.IO.StreamWriter myLog = new StreamWriter(logPath() + "installhelp.log", true);
            myLog.WriteLine(info);
            myLog.Close();
        }

        public string getInstallPath()
        {
            // OpenSubKey returns null when the key is absent, and GetValue returns null when the
            // value is absent, so either case throws here.
            RegistryKey myKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance\\");
            string strResult = myKey.GetValue("CPInstallPath").ToString();
            myKey.Close();
            return strResult;
        }
        public string logPath()
        {
            RegistryKey myKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance\\");
            // Appends "Logs\" directly, so InstallPath must already end with a backslash, e.g.
            // "C:\App\" gives "C:\App\Logs\".
            string strResult = myKey.GetValue("InstallPath").ToString() + "Logs\\";
            myKey.Close();
            return strResult;
        }
    }


}
