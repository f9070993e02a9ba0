/*
 * Wraps one reflected property so its value can be read or written on any target object without
 * exceptions escaping. The constructor copies readability, writability, name and type from the
 * PropertyInfo, and GetValue and SetValue check the copied flags before calling reflection.
 * Failures come back as null or false.
 */
using System;
using System.Reflection;

namespace DwgHelper
{
    public class ObjectEigenschaft
    {
        private PropertyInfo _PropertyInfoObject;
        private bool _CanRead;
        private bool _CanWrite;
        private string _Name;
        private Type _Typ;

        public PropertyInfo PropertyInfoObject
        {
            get { return this._PropertyInfoObject; }
            set { this._PropertyInfoObject = value; }
        }
        public bool CanRead
        {
            get { return this._CanRead;}
            set { this._CanRead = value;}
        }
        public bool CanWrite
        {
            get { return this._CanWrite; }
            set { this._CanWrite = value; }
        }
        public string Name
        {
            get { return this._Name; }
            set { this._Name = value; }
        }

        public Type Typ
        {
            get { return this._Typ; }
            set { this._Typ = value; }
        }
        /// <summary>
        /// Leaves every field at its default, so GetValue returns null and SetValue returns false
        /// until the properties are assigned.
        /// </summary>
        public ObjectEigenschaft()
        {
        }
        /// <summary>
        /// Standartfunktion
        /// </summary>
        public ObjectEigenschaft(PropertyInfo _pi)
        {
            // The flags are copied once, so later assignments to CanRead or CanWrite override what
            // the PropertyInfo reports.
            _PropertyInfoObject = _pi;
            _CanRead = _pi.CanRead;
            _CanWrite= _pi.CanWrite;
            _Name = _pi.Name;
            _Typ = _pi.PropertyType;
        }
        /// <summary>
        /// Holt den Eigenschaftswert
        /// </summary>
        public object GetValue (object _Object)
        { 
            if (_CanRead)
            {
                try
                {
                    // Null index arguments only suit non-indexed properties. Any exception yields
                    // null, so a failure looks like a genuine null value.
                    return _PropertyInfoObject.GetValue(_Object, null);
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Setzt den Wert
        /// </summary>
        public bool SetValue(object _Object,object _Value)
        { 
            bool _RC=false;
 
            // Writing also requires readability, so a write-only property is never set.
            if ((_CanRead) && (_CanWrite))
            {
                try
                {
                    // Exceptions, such as an incompatible value type, are swallowed and leave _RC
                    // false.
                    _PropertyInfoObject.SetValue(_Object,_Value,null);
                    _RC = true;
                }
                catch
                {
                }
            }
            return _RC;
        }
    }
}
