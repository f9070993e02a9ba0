using System;
using System.Reflection;
using System.IO;
using System.Resources;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

using System.Security.Permissions;
namespace AttribToText.AssemblyInfo
{
	internal class AssemblyInfo : acMain.acMain
	{
		public AssemblyInfo()
		{
			// Get AssemblyInfo
			Assembly asm = Assembly.GetExecutingAssembly();
			ToolMain.mInitialize.ApplicationName = asm.GetName().Name;
			string sAppLocation = asm.Location;
			FileInfo fi = new FileInfo(sAppLocation);
			ToolMain.mInitialize.ApplicationLocation = fi.DirectoryName;
			if (!ToolMain.mInitialize.ApplicationLocation.EndsWith("\\")) ToolMain.mInitialize.ApplicationLocation += @"\";
			
			ToolMain.mInitialize.ApplicationFilenBaseName = fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length);
			
			ToolMain.mInitialize.CommandsGlobal = new List<string>();
			ToolMain.mInitialize.CommandsLocal = new List<string>();
			ToolMain.mInitialize.CommandGroups = new List<string>();

			Module[] modules = asm.GetModules(true);
		    foreach (Module m in modules)
			{
		        Type[] types = m.GetTypes();
		        foreach (Type t in types)
				{
					ResourceManager resmgr = new ResourceManager(t.FullName, asm);
					resmgr.IgnoreCase = true;
			        MethodInfo[] methods = t.GetMethods();
			        foreach (MethodInfo meth in methods)
					{
			            object[] attributes = meth.GetCustomAttributes(typeof(CommandMethodAttribute), true);
			            foreach (object attr in attributes)
						{
			                CommandMethodAttribute method = attr as CommandMethodAttribute;
			                if (method != null)
							{
				                string cmdName = method.GlobalName;
								string cmdLcName = cmdName;
				                string locId = method.LocalizedNameId;
				                if (locId != null)
								{
				                    try {cmdLcName = resmgr.GetString(locId) ?? cmdName;} catch { }
				                }
								if (!ToolMain.mInitialize.CommandsGlobal.Contains(cmdName)) ToolMain.mInitialize.CommandsGlobal.Add(cmdName);
								if (!ToolMain.mInitialize.CommandsLocal.Contains(cmdLcName)) ToolMain.mInitialize.CommandsLocal.Add(cmdLcName);
								if(method.GroupName != null && !ToolMain.mInitialize.CommandGroups.Contains(method.GroupName)) ToolMain.mInitialize.CommandGroups.Add(method.GroupName);
							}
						}
					}
				}
			}
		}
	}
}
