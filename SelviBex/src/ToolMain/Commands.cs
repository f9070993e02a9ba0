/*
 * Defines two AutoCAD commands: SelviBex shows or toggles the palette, and SelviBex-UNREGISTER
 * calls the demand-loading unregistration routine.
 */
using Autodesk.AutoCAD.Runtime;

namespace SelviBex.ToolMain
{
    public class Commands
    {
        [CommandMethod("SelviBex")]
        public void WebPaletteShow()
        {
            //顯示SelviBex視窗
            WebPalette.ShowSelviBex();
        }

        [CommandMethod("SelviBex-UNREGISTER")]
        public void UNREGISTER()
        {
            RegistryUpdate.UnregisterForDemandLoading();
        }
    }
}
