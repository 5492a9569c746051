/*
 * Runs ConfigHelpCA's Install, Uninstall and Rollback against Web.config files placed under a
 * fresh temp folder, and checks the helpIDPath attribute of menu elements afterwards. The
 * constructor creates that folder with a Logs subfolder and points both registry values at it, and
 * Dispose deletes the key and the folder, so each test starts from an empty tree. WriteConfig puts
 * a file where a component is expected, and HelpIDPath reads the attribute back, returning null
 * when the attribute is absent so that this differs from a blank value.
 */
namespace FixXml.ConfigHelpCA.Tests
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Xml;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// Calls the installer as a host does, against Web.config files in a temp folder. The tests share
    /// one registry key, so they stay in one class, which xunit runs one test at a time.
    /// </summary>
    public class ConfigHelpCATests : IDisposable
    {
        private const string Key = "SOFTWARE\\Minonex\\WEBppliance";
        private const string SiteHelp = "help/siteadmin/Services/WebHosting/10.3.x/helpData.xml";
        private const string Menu = "<configuration><minonex.wvh><pageFormat><menu helpIDPath=\"\" /></pageFormat></minonex.wvh></configuration>";

        // Every component that Install names.
        private static readonly string[] Components =
        {
            "siteadmin/serviceComponents/w3svc", "siteadmin/serviceComponents/odbc", "siteadmin/serviceComponents/msftp",
            "siteadmin/serviceComponents/FrontPage", "siteadmin/serviceComponents/Filemanager", "siteadmin/serviceComponents/mail",
            "siteadmin/serviceComponents/mysql", "siteadmin/serviceComponents/mssql", "siteadmin/serviceComponents/powertools",
            "siteadmin/serviceComponents/webalizer", "siteadmin/serviceComponents/Msdns", "useradmin/serviceComponents/frontpage",
            "useradmin/serviceComponents/w3svc", "useradmin/serviceComponents/msftp", "useradmin/serviceComponents/mail",
            "ispadmin/serviceComponents/DNSLog", "ispadmin/serviceComponents/Msdns",
        };

        /// <summary>
        /// The trailing slash lets later code append component paths directly. xunit builds a new
        /// instance for each test, so each test gets its own random folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";

        public ConfigHelpCATests()
        {
            Directory.CreateDirectory(root + "Logs");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Key))
            {
                // Both values point at root. The tests then expect component files and
                // Logs/installhelp.log under root.
                key.SetValue("CPInstallPath", root);
                key.SetValue("InstallPath", root);
            }
        }

        public void Dispose()
        {
            // Passing false means no exception is thrown when the key is already gone, which is
            // the case after InstallThrowsWithoutTheRegistryValues has deleted it.
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            Directory.Delete(root, true);
        }

        private string WriteConfig(string component, string xml)
        {
            Directory.CreateDirectory(root + component);
            File.WriteAllText(root + component + "/Web.config", xml);
            return root + component + "/Web.config";
        }

        private static string HelpIDPath(string path, string xpath = "//menu")
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            // SelectSingleNode gives null when nothing matches, which would throw here, so callers
            // pass an xpath that matches.
            XmlAttribute attribute = doc.SelectSingleNode(xpath).Attributes["helpIDPath"];
            return attribute == null ? null : attribute.Value;
        }

        [Fact]
        public void InstallPointsEachComponentAtItsHelpFile()
        {
            // The first segment of the component path picks the help area. For example, the
            // useradmin mail file expects help/useradmin/..., and ispadmin Msdns expects the
            // DNSService help file.
            string site = WriteConfig("siteadmin/serviceComponents/w3svc", Menu);
            string user = WriteConfig("useradmin/serviceComponents/mail", Menu);
            string dns = WriteConfig("ispadmin/serviceComponents/Msdns", Menu);
            new ConfigHelpCA().Install(new Hashtable());
            Assert.Equal(SiteHelp, HelpIDPath(site));
            Assert.Equal("help/useradmin/Services/WebHosting/10.3.x/helpData.xml", HelpIDPath(user));
            Assert.Equal("help/ispadmin/Services/DNSService/10.3.x/helpData.xml", HelpIDPath(dns));
        }

        [Fact]
        public void InstallChangesOnlyHelpIDPathOfTheSelectedMenus()
        {
            string path = WriteConfig("siteadmin/serviceComponents/odbc",
                "<configuration><minonex.wvh><pageFormat><menu id=\"set\" helpIDPath=\"old\" /><menu id=\"none\" /></pageFormat></minonex.wvh>"
                + "<other><pageFormat><menu id=\"other\" helpIDPath=\"keep\" /></pageFormat></other></configuration>");
            new ConfigHelpCA().Install(new Hashtable());
            Assert.Equal(SiteHelp, HelpIDPath(path, "//menu[@id='set']"));
            // A selected menu that has no helpIDPath is left without one, so Install does not add
            // the attribute.
            Assert.Null(HelpIDPath(path, "//menu[@id='none']"));
            // This menu sits outside minonex.wvh, so its value "keep" must survive.
            Assert.Equal("keep", HelpIDPath(path, "//menu[@id='other']"));
        }

        [Fact]
        public void InstallLogsMissingAndMalformedFilesAndGoesOn()
        {
            // w3svc, first in Install's list, is missing; odbc, next, is malformed; msftp follows them.
            WriteConfig("siteadmin/serviceComponents/odbc", "<configuration>");
            string after = WriteConfig("siteadmin/serviceComponents/msftp", Menu);
            new ConfigHelpCA().Install(new Hashtable());
            string log = File.ReadAllText(root + "Logs/installhelp.log");
            // The logged path uses backslashes even though the file was written with forward
            // slashes, so the match is against the text the installer itself writes.
            Assert.Contains("Error during write to " + root + "siteadmin\\serviceComponents\\w3svc\\Web.config", log);
            Assert.Contains("Error during write to " + root + "siteadmin\\serviceComponents\\odbc\\Web.config", log);
            // msftp is still set after the two failures, which shows that errors are logged and
            // the loop goes on.
            Assert.Equal(SiteHelp, HelpIDPath(after));
        }

        [Fact]
        public void InstallThrowsWithoutTheRegistryValues()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Key);
            Assert.ThrowsAny<Exception>(() => new ConfigHelpCA().Install(new Hashtable()));
        }

        [Fact]
        public void UninstallBlanksEveryHelpIDPathThatInstallSet()
        {
            AssertBlankedAfterInstall((installer, state) => installer.Uninstall(state));
        }

        [Fact]
        public void RollbackBlanksEveryHelpIDPathThatInstallSet()
        {
            AssertBlankedAfterInstall((installer, state) => installer.Rollback(state));
        }

        private void AssertBlankedAfterInstall(Action<ConfigHelpCA, IDictionary> undo)
        {
            foreach (string component in Components)
            {
                WriteConfig(component, Menu);
            }
            ConfigHelpCA installer = new ConfigHelpCA();
            // The same state object goes to Install and then to the undo call, as InstallRunner
            // does.
            Hashtable state = new Hashtable();
            installer.Install(state);
            // Menu starts with helpIDPath="", so without this check the blank assertion below
            // would pass even if Install had changed nothing.
            Assert.All(Components, component => Assert.NotEqual("", HelpIDPath(root + component + "/Web.config")));
            undo(installer, state);
            Assert.All(Components, component => Assert.Equal("", HelpIDPath(root + component + "/Web.config")));
        }
    }
}
