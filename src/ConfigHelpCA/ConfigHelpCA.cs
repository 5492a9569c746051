/*
 * Acts as an installer custom action that rewrites the helpIDPath attribute on menu elements in a
 * fixed set of Web.config files under a directory read from the registry. Install writes a help
 * data path into each file, and siteadmin, useradmin and ispadmin components each point at their
 * own help tree. Uninstall and Rollback write an empty string into the same files instead. Each
 * file goes through FixXml.FixFile, which catches load and save errors and logs them, so one
 * missing or malformed file does not stop the rest. The registry reads are not caught, so a
 * missing key or value aborts the whole action.
 */
namespace  FixXml.ConfigHelpCA
{
    using System.ComponentModel;

    /// <summary>
    /// RunInstaller(true) lets installer tooling, such as installutil or a setup project custom
    /// action, find this class and call the overrides below.
    /// </summary>
    [RunInstaller(true)]
    public class ConfigHelpCA: System.Configuration.Install.Installer
    {
        /// <summary>
        /// Nothing is written to stateSaver, so Uninstall and Rollback cannot look up what was
        /// changed here; they depend on repeating the same file list by hand.
        /// </summary>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
            FixXml myFix = new FixXml();
            // The registry value is joined to the relative paths with no separator, so it must end
            // in a backslash: "C:\CP\" gives "C:\CP\siteadmin\serviceComponents\w3svc\Web.config".
            string strInstallPath = myFix.getInstallPath();
            // Called only so that the registry lookup throws early if InstallPath is missing.
            myFix.logPath();
            // The second argument becomes the attribute value unchanged, as a forward-slash path,
            // and it replaces whatever value was there before. All siteadmin web hosting
            // components share this one help file.
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\w3svc\\Web.config", "help/siteadmin/Services/WebHosting/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\odbc\\Web.config", "help/siteadmin/Services/WebHosting/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\msftp\\Web.config", "help/siteadmin/Services/WebHosting/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\FrontPage\\Web.config", "help/siteadmin/Services/WebHosting/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\Filemanager\\Web.config", "help/siteadmin/Services/WebHosting/10.3.x/helpData.xml");


            // The useradmin components point at the parallel useradmin help tree. Any component
            // added to this method must also be added to Uninstall and Rollback, or its attribute
            // keeps the help path after removal.
            myFix.FixFile(strInstallPath + "useradmin\\serviceComponents\\frontpage\\Web.config", "help/useradmin/Services/WebHosting/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "useradmin\\serviceComponents\\w3svc\\Web.config", "help/useradmin/Services/WebHosting/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "useradmin\\serviceComponents\\msftp\\Web.config", "help/useradmin/Services/WebHosting/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "useradmin\\serviceComponents\\mail\\Web.config", "help/useradmin/Services/WebHosting/10.3.x/helpData.xml");

            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\mail\\Web.config", "help/siteadmin/Services/WebHosting/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\mysql\\Web.config", "help/siteadmin/Services/WebHosting/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\mssql\\Web.config", "help/siteadmin/Services/WebHosting/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\powertools\\Web.config", "help/siteadmin/Services/WebHosting/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\webalizer\\Web.config", "help/siteadmin/Services/WebHosting/10.3.x/helpData.xml");

            // The DNS components use the DNSService help tree instead of WebHosting. The admin
            // folder in the file path, ispadmin or siteadmin, matches the admin folder in the help
            // path.
            myFix.FixFile(strInstallPath + "ispadmin\\serviceComponents\\DNSLog\\Web.config", "help/ispadmin/Services/DNSService/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "ispadmin\\serviceComponents\\Msdns\\Web.config", "help/ispadmin/Services/DNSService/10.3.x/helpData.xml");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\Msdns\\Web.config", "help/siteadmin/Services/DNSService/10.3.x/helpData.xml");

           
        }

        /// <summary>
        /// Writing an empty string clears each matching helpIDPath value but leaves the attribute
        /// itself in the file. A file that is already gone only produces a logged error.
        /// </summary>
        public override void Uninstall(System.Collections.IDictionary savedState)//这个方法是当用户对文件进行卸载的时候调用的方法
        {
            base.Uninstall(savedState);
            FixXml myFix = new FixXml();
            string strInstallPath = myFix.getInstallPath();
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\w3svc\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\odbc\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\msftp\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\FrontPage\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\Filemanager\\Web.config", "");


            myFix.FixFile(strInstallPath + "useradmin\\serviceComponents\\frontpage\\Web.config", "");
            myFix.FixFile(strInstallPath + "useradmin\\serviceComponents\\w3svc\\Web.config", "");
            myFix.FixFile(strInstallPath + "useradmin\\serviceComponents\\msftp\\Web.config", "");
            myFix.FixFile(strInstallPath + "useradmin\\serviceComponents\\mail\\Web.config", "");

            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\mail\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\mysql\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\mssql\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\powertools\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\webalizer\\Web.config", "");

            myFix.FixFile(strInstallPath + "ispadmin\\serviceComponents\\DNSLog\\Web.config", "");
            myFix.FixFile(strInstallPath + "ispadmin\\serviceComponents\\Msdns\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\Msdns\\Web.config", "");
            
        }

        /// <summary>
        /// Commit adds nothing beyond the base behaviour, because Install saved every edit as it
        /// went.
        /// </summary>
        public override void Commit(System.Collections.IDictionary savedState)//这个方法是当确定文件安装成功后，执行的代
        {
            base.Commit(savedState);
        }
        
        /// <summary>
        /// Rollback repeats Uninstall's list exactly, so every file Install edited before it failed
        /// is reset. Files Install never reached are also written with the empty value.
        /// </summary>
        public override void Rollback(System.Collections.IDictionary savedState)//这个方法是当文件没有安装成功，被恢复之前的的设置时，执行的代码
        {
            base.Rollback(savedState);
            FixXml myFix = new FixXml();
            string strInstallPath = myFix.getInstallPath();
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\w3svc\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\odbc\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\msftp\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\FrontPage\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\Filemanager\\Web.config", "");


            myFix.FixFile(strInstallPath + "useradmin\\serviceComponents\\frontpage\\Web.config", "");
            myFix.FixFile(strInstallPath + "useradmin\\serviceComponents\\w3svc\\Web.config", "");
            myFix.FixFile(strInstallPath + "useradmin\\serviceComponents\\msftp\\Web.config", "");
            myFix.FixFile(strInstallPath + "useradmin\\serviceComponents\\mail\\Web.config", "");

            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\mail\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\mysql\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\mssql\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\powertools\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\webalizer\\Web.config", "");


            myFix.FixFile(strInstallPath + "ispadmin\\serviceComponents\\DNSLog\\Web.config", "");
            myFix.FixFile(strInstallPath + "ispadmin\\serviceComponents\\Msdns\\Web.config", "");
            myFix.FixFile(strInstallPath + "siteadmin\\serviceComponents\\Msdns\\Web.config", "");

        }
    }

}
