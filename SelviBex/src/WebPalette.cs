using System;
using Autodesk.AutoCAD.Windows;

namespace SelviBex
{
    class WebPalette : acMain.acMain
    {
        public static void ShowSelviBex()
        {
            // The first call builds the panel set and shows it; later calls toggle visibility.
            if (ToolMain.mInitialize.mySet == null )
            {
                //取得 ACM-WebPlette Guid
                Guid myTarget = new Guid("A54074EC-D869-442a-A876-18A13A78EFE9");
                // The fixed Guid lets AutoCAD restore this panel's saved size and docking between
                // sessions.
                ToolMain.mInitialize.mySet = new PaletteSet("SelviBex", myTarget);
                ToolMain.mInitialize.mySet.Visible = true;
                ToolMain.mInitialize._control = new ucWebPalette();
                ToolMain.mInitialize.mySet.Add(ToolMain.mInitialize._PanelTitle, ToolMain.mInitialize._control);
            }
            else
                ToolMain.mInitialize.mySet.Visible = !ToolMain.mInitialize.mySet.Visible;
        }
    }
}
