namespace FixXml.InstallRunner
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.Reflection;

    /// <summary>
    /// Does InstallUtil's part for the assemblies named on the command line: creates each public
    /// installer marked [RunInstaller(true)], calls Install on each, then Commit on each. When an
    /// Install throws, every installer begun is rolled back, last first. With /u first, each one
    /// is uninstalled instead.
    /// </summary>
    public class InstallRunner
    {
        public static int Main(string[] args)
        {
            bool uninstall = args.Length > 0 && args[0] == "/u";
            List<Installer> myInstallers = new List<Installer>();
            for (int i = uninstall ? 1 : 0; i < args.Length; i++)
            {
                foreach (Type type in Assembly.LoadFrom(args[i]).GetExportedTypes())
                {
                    RunInstallerAttribute myAttrib = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                    if (type.IsSubclassOf(typeof(Installer)) && !type.IsAbstract && myAttrib != null && myAttrib.RunInstaller)
                    {
                        myInstallers.Add((Installer)Activator.CreateInstance(type));
                    }
                }
            }

            if (uninstall)
            {
                foreach (Installer installer in myInstallers)
                {
                    installer.Uninstall(new Hashtable());
                }
                return 0;
            }

            // Each installer keeps its own state, handed on to its Commit or Rollback.
            List<IDictionary> myStates = new List<IDictionary>();
            try
            {
                foreach (Installer installer in myInstallers)
                {
                    myStates.Add(new Hashtable());
                    installer.Install(myStates[myStates.Count - 1]);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Install failed: {0}", e.Message);
                for (int i = myStates.Count - 1; i >= 0; i--)
                {
                    myInstallers[i].Rollback(myStates[i]);
                }
                return 1;
            }

            for (int i = 0; i < myInstallers.Count; i++)
            {
                myInstallers[i].Commit(myStates[i]);
            }
            return 0;
        }
    }
}
