/*
 * Reads, adds, replaces and removes the drawing's custom summary properties. Keys first go through
 * RemoveZeichenFromKey, and the current properties are read into a Hashtable to test the key. Any
 * change copies SummaryInfo into a builder, edits its custom property table and assigns the
 * rebuilt info back to the database as a whole.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Collections;

namespace DwgHelper
{
    public static class DrawingProperties
    {
        //************** Benutzerdefinierte Eigenschaften ****************

        static public Hashtable GetCostumProperties(Database _db)
        {
            // The table is a separate snapshot, so changing it afterwards does not alter the
            // drawing.
            Hashtable oProps = new Hashtable();

            IDictionaryEnumerator IEnu = _db.SummaryInfo.CustomProperties;

            while (IEnu.MoveNext())
            {
                oProps.Add(IEnu.Key, IEnu.Value);
            }
        
            return oProps;
        }

        static public string RemoveZeichenFromKey(string _Key)
        {
            // Each of the characters \ < > / ? " : ; * | , = ` becomes an underscore, so
            // "Plan/Nr:1" becomes "Plan_Nr_1"; other characters, spaces included, stay as they
            // are.
            while (_Key.Contains(@"\") || _Key.Contains("<") || _Key.Contains(">") || _Key.Contains("/") || _Key.Contains("?") || _Key.Contains("\"") || _Key.Contains(":") || _Key.Contains(";") || _Key.Contains("*") || _Key.Contains("|") || _Key.Contains(",") || _Key.Contains("=") || _Key.Contains("`"))
            {
                _Key = _Key.Replace(@"\", "_");
                _Key = _Key.Replace("<", "_");
                _Key = _Key.Replace(">", "_");
                _Key = _Key.Replace("/", "_");
                _Key = _Key.Replace("?", "_");
                _Key = _Key.Replace("\"", "_");
                _Key = _Key.Replace(":", "_");
                _Key = _Key.Replace(";", "_");
                _Key = _Key.Replace("*", "_");
                _Key = _Key.Replace("|", "_");
                _Key = _Key.Replace(",", "_");
                _Key = _Key.Replace("=", "_");
                _Key = _Key.Replace("`", "_");
            }
            return _Key;
        }

        static public void SetCostumProperties(Database _db, string _Key, string _Value, Boolean _Overwrite) 
        {
            // The cleaned key is used both for the lookup and for storing, so a caller passing
            // "a/b" finds an existing "a_b".
            _Key = RemoveZeichenFromKey(_Key);
            Hashtable oProps = GetCostumProperties(_db);

            if (!oProps.ContainsKey(_Key))
            {
                DatabaseSummaryInfoBuilder oInfoBuilder = new DatabaseSummaryInfoBuilder(_db.SummaryInfo);
                oInfoBuilder.CustomPropertyTable.Add(_Key, _Value);
                _db.SummaryInfo = oInfoBuilder.ToDatabaseSummaryInfo();
            }
            else if (_Overwrite)
            {
                DatabaseSummaryInfoBuilder oInfoBuilder = new DatabaseSummaryInfoBuilder(_db.SummaryInfo);
                oInfoBuilder.CustomPropertyTable.Remove(_Key);
                oInfoBuilder.CustomPropertyTable.Add(_Key, _Value);
                _db.SummaryInfo = oInfoBuilder.ToDatabaseSummaryInfo();
            }

        }

        static public void DeleteCostumProperties(Database _db, string _Key)
        {
            _Key = RemoveZeichenFromKey(_Key);
            Hashtable oProps = GetCostumProperties(_db);

            // A key that is still absent after cleaning is ignored without error.
            if (oProps.ContainsKey(_Key))
            {
                DatabaseSummaryInfoBuilder oInfoBuilder = new DatabaseSummaryInfoBuilder(_db.SummaryInfo);
                oInfoBuilder.CustomPropertyTable.Remove(_Key);
                _db.SummaryInfo = oInfoBuilder.ToDatabaseSummaryInfo();
            }
        }

    }
}
