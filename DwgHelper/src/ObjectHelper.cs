/*
 * Reads and writes public properties by name through reflection. ObjectEigenschaften is built from
 * a type and keeps a sorted name list plus ObjectEigenschaft wrappers for that type's integer,
 * double and string properties. Its GetValue and SetValue find the wrapper by case-insensitive
 * name and pass the given object on to it.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections;
using System.Reflection;

namespace DwgHelper
{
    public static class ObjectHelper
    {
        static public Hashtable GetObjectProperties(Type _objectType, bool _NamesToUpper, bool _CanReadOnly)
        { 
            Hashtable objectProperties = new Hashtable() ;
            PropertyInfo[] pInfos = _objectType.GetProperties();
            foreach (PropertyInfo pInfo in pInfos)
            {
                string Name = pInfo.Name;
                if (_NamesToUpper) Name = Name.ToUpper();
                // With _CanReadOnly, only properties that can be read but have no setter are kept;
                // without it, every readable or writable property is kept. Hashtable.Add throws if
                // two names become equal, which upper-casing can cause.
                if ((_CanReadOnly && !pInfo.CanWrite && pInfo.CanRead) || (!_CanReadOnly && (pInfo.CanWrite || pInfo.CanRead)))
                    objectProperties.Add(Name, pInfo);
            }
            return objectProperties ;
        }
    }


    public class ObjectEigenschaften
    {
        private List<string> _Names;
        public List<string> Names
        {
            get { return _Names; }
            set { _Names = value; }
        }

        private List<ObjectEigenschaft> _Eigenschaften;
        public List<ObjectEigenschaft> Eigenschaften
        {
            get { return _Eigenschaften; }
            set { _Eigenschaften = value; }
        }

        public ObjectEigenschaften(Type _objectType)
        {
            SetByType(_objectType);
        }

        /// <summary>
        /// Matching ignores case, so "layer" finds "Layer".
        /// </summary>
        public Boolean Contains(string _PropertyName)
        {
            Boolean Contained = false;
            foreach (string Name in _Names)
            {
                if (Name.ToUpper() == _PropertyName.ToUpper())
                {
                    Contained = true;
                    break;
                }
            }
            return Contained;
        }

        public object GetValue(string _PropertyName, Object _Object)
        {
            Object Value = null;
            // An unknown name yields null instead of throwing.
            if (Contains(_PropertyName))
            {
                Value = (GetEigenschaftObject(_PropertyName).GetValue(_Object));
            }
            return Value;
        }

        public bool SetValue(string _PropertyName, Object _Object, Object _NewValue)
        {
            // Returns false for unknown names; otherwise it returns the wrapper's own result.
            bool Successfull = false ;
            if (Contains(_PropertyName))
            {
                Successfull = GetEigenschaftObject(_PropertyName).SetValue(_Object, _NewValue);
            }
            return Successfull ;
        }

        public ObjectEigenschaft GetEigenschaftObject(string _PropertyName)
        {
            // If no name matches, a new empty ObjectEigenschaft is returned instead of null.
            ObjectEigenschaft Value = new ObjectEigenschaft();
            foreach (ObjectEigenschaft Eigenschaft in _Eigenschaften)
            {
                if (Eigenschaft.Name.ToUpper() == _PropertyName.ToUpper())
                {
                    Value = Eigenschaft;
                    break;
                }
            }
            return Value;
        }

        private void SetByType(Type _objectType)
        {
            _Names = new List<string>();
            _Eigenschaften = new List<ObjectEigenschaft>();

            PropertyInfo[] _propertys = _objectType.GetProperties();
            foreach (PropertyInfo _property in _propertys)
            {
                // Only int, short, long, double and string properties are kept (int and Int32 are
                // the same type). Properties of other types, such as points or ObjectIds, cannot
                // be reached by name.
                if (_property.PropertyType == typeof(int) ||
                    _property.PropertyType == typeof(Int16) ||
                    _property.PropertyType == typeof(Int32) ||
                    _property.PropertyType == typeof(Int64) ||
                    _property.PropertyType == typeof(Double) ||
                    _property.PropertyType == typeof(String) )
                {
                    _Names.Add(_property.Name);
                    _Eigenschaften.Add(new ObjectEigenschaft(_property));
                }
            }
            // Names is sorted while Eigenschaften keeps reflection order, so entries of the two
            // lists do not line up by index and lookups go by name.
            _Names.Sort();
        }
    }
}
