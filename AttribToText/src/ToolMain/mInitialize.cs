/*
 * Runs when the host loads the extension. Initialize builds an AssemblyInfo object, whose
 * constructor fills the shared name, folder and command lists, and passes them to RegistryUpdate
 * for demand-loading entries. It then prints a banner to the active document's command line. The
 * protected statics are the state that the derived classes fill and read.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using DB		= Autodesk.AutoCAD.DatabaseServices;
using AppServ	= Autodesk.AutoCAD.ApplicationServices;
using EdInput	= Autodesk.AutoCAD.EditorInput;


namespace AttribToText.ToolMain
{
	public class mInitialize : IExtensionApplication
	{
		protected const string _Company = "Musterfirma für Musterverlag";
		protected const string _ApplicationNameDisplayed = "ACM Attribute in Text umwandeln";

		/// <summary>
		/// Declared but not read.
		/// </summary>
		protected const string _Kennung = "ACMATTADDRIB";
		
		/// <summary>
		/// Filled by the AssemblyInfo constructor; ApplicationLocation always gets a trailing
		/// backslash so the DLL path is built by plain concatenation.
		/// </summary>
		protected static string ApplicationName = "";
		protected static string ApplicationLocation = "";
		protected static string ApplicationFilenBaseName = "";
		/// <summary>
		/// Command names gathered from CommandMethod attributes, each listed once; CommandGroups
		/// takes only non-null group names.
		/// </summary>
		protected static System.Collections.Generic.List<string> CommandsGlobal = new System.Collections.Generic.List<string>();
		protected static System.Collections.Generic.List<string> CommandsLocal = new System.Collections.Generic.List<string>();
		protected static System.Collections.Generic.List<string> CommandGroups = new System.Collections.Generic.List<string>();

		static private List<string> _CommandsDisplayed = new List<string>();
		
		/// <summary>
		/// Null until acMain._myInit copies in the working database, active document and editor.
		/// </summary>
		protected static DB.Database _db      = null;
		protected static AppServ.Document _doc   = null;
		protected static EdInput.Editor _ed    = null;

		public void Initialize()
		{
			// Assemblyinformationen auslesen
			// notwendig für RegistryUpdate-Routinen
			new AssemblyInfo.AssemblyInfo();

			// Must come after the AssemblyInfo construction, or it would get the empty defaults.
			RegistryUpdate.CreateDemandLoadingEntries(ApplicationName, ApplicationLocation+ApplicationFilenBaseName+".dll", 
			                                          CommandsGlobal, CommandsLocal, CommandGroups, 2, true
			                                          );

			_CommandsDisplayed.Add("Attribute zu Text(ohne Löschen der Attribute): Start mit: \"ACM-Attributes-ToText\"");
			_CommandsDisplayed.Add("Attributbezeichnungen ändern: Start mit: \"ACM-Attributes-Rename\"");
			_CommandsDisplayed.Add("Attribute zu Text nicht mehr laden: Start mit: \"ACM-Attributes-ToText-UNREGISTER\"");
			
			AppServ.Document doc = AppServ.Application.DocumentManager.MdiActiveDocument;
			// Loaded at startup with no document open there is no command line for the banner.
			if (doc == null) return;
			EdInput.Editor ed  = doc.Editor;

			ed.WriteMessage("\n-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+");
			ed.WriteMessage("\n"+_Company);
			ed.WriteMessage("\n"+_ApplicationNameDisplayed);
			foreach (string sCommands in _CommandsDisplayed)
			{
				ed.WriteMessage("\n"+sCommands);
			}
			ed.WriteMessage("\n-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+");
		}

		public void Terminate()
		{
		}
	}
}
