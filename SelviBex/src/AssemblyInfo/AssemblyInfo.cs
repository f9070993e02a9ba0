using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Resources;
using Autodesk.AutoCAD.Runtime;
using System.Diagnostics;

namespace SelviBex.AssemblyInfo
{
#pragma warning disable
    class AssemblyInfo : SelviBex.acMain.acMain
    {
        public AssemblyInfo()
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            // 4/4/2012 旗艦模組名稱
            ToolMain.mInitialize.ApplicationName = thisAssembly.GetName().Name;   // 4/4/2012 旗艦模組名稱

            // 20/4/2012 讀取此應用程式的路徑
            string applicationLocation = thisAssembly.Location;                        // 20/4/2012 讀取此應用程式的路徑
            FileInfo oApplicationFileInfo = new FileInfo(applicationLocation);         // 20/4/2012 開啟目錄位置類別
            ToolMain.mInitialize.ApplicationLocation = oApplicationFileInfo.DirectoryName;      // 20/4/2012 讀取程式所在目錄名稱
            if (!ToolMain.mInitialize.ApplicationLocation.EndsWith("\\")) ToolMain.mInitialize.ApplicationLocation += "\\";
            ToolMain.mInitialize.ApplicationFilenBaseName = oApplicationFileInfo.Name.Substring(0, oApplicationFileInfo.Name.Length - oApplicationFileInfo.Extension.Length);

            ToolMain.mInitialize.CommandsGlobal = new List<string>();  // 20/4/2012 程式集旗艦資訊
            ToolMain.mInitialize.CommandsLocal = new List<string>();
            ToolMain.mInitialize.CommandGroups = new List<string>();

            Module[] modules = thisAssembly.GetModules(true);
            foreach (var module in modules)
            {
                Type[] types = module.GetTypes();

                foreach (var t in types)
                {
                    ResourceManager rm = new ResourceManager(t.FullName, thisAssembly);
                    rm.IgnoreCase = true;
                    var methods = t.GetMethods();

                    foreach (var mi in methods)
                    {
                        var attribs = mi.GetCustomAttributes(typeof(CommandMethodAttribute), true);

                        foreach (var a in attribs)
                        {
                            CommandMethodAttribute cmd = a as CommandMethodAttribute;

                            if (cmd != null)
                            {
                                string localizedName = cmd.GlobalName;
                                string localizedNameId = cmd.LocalizedNameId;

                                if (localizedNameId != null)
                                {
                                    try
                                    {
                                        localizedName = rm.GetString(localizedNameId) ?? cmd.GlobalName;
                                    }
                                    catch (Exception e)
                                    {
                                        Debug.WriteLine(
                                            "Exception retrieving localized name for {0}, resource manager: {1},\ndetails: {2}",
                                            cmd.GlobalName, localizedNameId,
                                            e.ToString());
                                    }
                                }

                                if (!ToolMain.mInitialize.CommandsGlobal.Contains(cmd.GlobalName)) ToolMain.mInitialize.CommandsGlobal.Add(cmd.GlobalName);
                                if (!ToolMain.mInitialize.CommandsLocal.Contains(localizedName)) ToolMain.mInitialize.CommandsLocal.Add(localizedName);
                                if ((cmd.GroupName != null) && (!ToolMain.mInitialize.CommandGroups.Contains(cmd.GroupName))) ToolMain.mInitialize.CommandGroups.Add(cmd.GroupName);
                            }
                        }
                    }
                }
            }
        }
    }
}
