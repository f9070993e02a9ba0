using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;
using Autodesk.AutoCAD.DatabaseServices;

/// <summary>
/// Einträge für das bedarfsgesteuerte Laden (Demand Loading) unter dem Produktschlüssel von AutoCAD:
/// Applications\&lt;Name&gt; mit DESCRIPTION, LOADCTRLS, LOADER, MANAGED und den Unterschlüsseln
/// Commands und Groups. Die Datei wird in jedes Plug-in übersetzt, das sich so einträgt.
/// </summary>
internal static class RegistryUpdate
{
    private static bool _CurrentUser = true;

    private static string ApplicationKey(string _Name)
    {
        return HostApplicationServices.Current.UserRegistryProductRootKey + @"\Applications\" + _Name;
    }

    private static RegistryKey Hive(bool _currentUser)
    {
        return _currentUser ? Registry.CurrentUser : Registry.LocalMachine;
    }

    public static void CreateDemandLoadingEntries(string _Name, string _Path, List<string> _CommandsGlobal, List<string> _CommandsLocal,
        List<string> _CommandGroups, int _Flags, bool _currentUser)
    {
        _CurrentUser = _currentUser;
        using (RegistryKey _App = Hive(_currentUser).CreateSubKey(ApplicationKey(_Name)))
        {
            _App.SetValue("DESCRIPTION", _Name, RegistryValueKind.String);
            _App.SetValue("LOADCTRLS", _Flags, RegistryValueKind.DWord);
            _App.SetValue("LOADER", _Path, RegistryValueKind.String);
            _App.SetValue("MANAGED", 1, RegistryValueKind.DWord);
            using (RegistryKey _Commands = _App.CreateSubKey("Commands"))
            {
                for (int i = 0; i < _CommandsGlobal.Count; i++)
                    _Commands.SetValue(_CommandsGlobal[i], i < _CommandsLocal.Count ? _CommandsLocal[i] : _CommandsGlobal[i], RegistryValueKind.String);
            }
            using (RegistryKey _Groups = _App.CreateSubKey("Groups"))
            {
                foreach (string _Group in _CommandGroups)
                    _Groups.SetValue(_Group, _Group, RegistryValueKind.String);
            }
        }
    }

    /// <summary>
    /// Entfernt den Eintrag des Plug-ins, in das diese Datei übersetzt ist.
    /// </summary>
    public static void UnregisterForDemandLoading()
    {
        Hive(_CurrentUser).DeleteSubKeyTree(ApplicationKey(Assembly.GetExecutingAssembly().GetName().Name), false);
    }
}
