using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace DwgHelper
{
    public static partial class XDictionary
    {
        /// <summary>
        /// Macht aus einem Wert einen TypedValue.
        /// </summary>
        /// <param name="_Data">string, double, Integer, short, ObjectId oder Point3d.</param>
        /// <param name="_LispDataType">true: Typcodes aus LispDataTypeXRecord, false: DXF-Codes des Xrecords.</param>
        /// <param name="_IntAsDxfCode">DxfCode welcher beim Schreiben der Integer-Zahlen verwendet werden soll.</param>
        /// <returns>TypedValue</returns>
        private static TypedValue GetTypedValue(object _Data, bool _LispDataType, int _IntAsDxfCode)
        {
            if (_Data is string)
                return new TypedValue(_LispDataType ? (int)LispDataTypeXRecord.Text : (int)DxfCode.Text, _Data);
            if (_Data is double)
                return new TypedValue(_LispDataType ? (int)LispDataTypeXRecord.Double : (int)DxfCode.Real, _Data);
            if (_Data is int || _Data is long)
                return new TypedValue(_IntAsDxfCode, _Data);
            if (_Data is short)
                return new TypedValue(_LispDataType ? (int)LispDataTypeXRecord.Int16 : (int)DxfCode.Int16, _Data);
            if (_Data is ObjectId)
                return new TypedValue(_LispDataType ? (int)LispDataTypeXRecord.ObjetcId : (int)DxfCode.SoftPointerId, _Data);
            if (_Data is Point3d)
                return new TypedValue(_LispDataType ? (int)LispDataTypeXRecord.Point3D : (int)DxfCode.XCoordinate, _Data);
            throw new ArgumentException("Typ wird nicht unterstützt: " + _Data.GetType().FullName);
        }
    }
}
