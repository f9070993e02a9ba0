/*
 * Caches the working database, the active document and its editor in the shared statics inherited
 * from mInitialize.
 */
using DB		= Autodesk.AutoCAD.DatabaseServices;
using AppServ	= Autodesk.AutoCAD.ApplicationServices;
using EdInput	= Autodesk.AutoCAD.EditorInput;

namespace AttribToText.acMain
{
	class acMain : ToolMain.mInitialize
	{
		static internal void _myInit()
		{
			_db  = DB.HostApplicationServices.WorkingDatabase;
			_doc = AppServ.Application.DocumentManager.MdiActiveDocument;
			_ed  = _doc.Editor;
		}
	}
}
