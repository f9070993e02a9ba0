/*
 * Acts as the plug-in's start point: Initialize constructs AssemblyInfo, which fills the shared
 * static fields below from the running assembly, then hands them to
 * RegistryUpdate.CreateDemandLoadingEntries, so that construction must come first.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace SelviBex.ToolMain
{
    public class mInitialize : IExtensionApplication
    {
        /// <summary>
        /// Werden vom Konstruktor von AssemblyInfo aus der laufenden Assembly gefüllt.
        /// </summary>
        protected static string ApplicationName = "";
        protected static string ApplicationLocation = "";
        protected static string ApplicationFilenBaseName = "";
        /// <summary>
        /// Each list holds a name once; CommandsLocal uses the global name where no localized
        /// resource is found.
        /// </summary>
        protected static List<string> CommandsGlobal = new List<string>();
        protected static List<string> CommandsLocal = new List<string>();
        protected static List<string> CommandGroups = new List<string>();

        // Palette
        protected static PaletteSet mySet = null;
        protected static ucWebPalette _control = null;
        protected static string _PanelTitle = "Links";

        public void Initialize()
        {
            // Assemblyinformationen auslesen, notwendig für RegistryUpdate
            new AssemblyInfo.AssemblyInfo();

            // The path joins folder and base name, e.g. "C:\Tools\" + "SelviBex" + ".dll";
            // AssemblyInfo ensures the folder ends with a backslash.
            RegistryUpdate.CreateDemandLoadingEntries(ApplicationName, ApplicationLocation + ApplicationFilenBaseName + ".dll",
                                                      CommandsGlobal, CommandsLocal, CommandGroups, 2, true);
        }

        public void Terminate()
        {
        }
    }
}
