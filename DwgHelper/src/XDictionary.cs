using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace DwgHelper
{
    public static partial class XDictionary
    {
        #region xdict
        /// <summary>
        /// Entlesen eines XDatensatzes.
        /// </summary>
        /// <param name="_oid">ID aus welchem die Daten gelesen werden sollenobject</param>
        /// <param name="_ApplicationNameDisplayed">Sichtbarer Name des Benutzers unter welchem die Daten ausgelesen werden sollen.</param>
        /// <returns>Liste von TypedValue</returns>
        /// <remarks>Nur zu verwenden beim Laden einer Zeichnung; nicht bei OEM-Events.</remarks>
        public static List<TypedValue> GetXdata(ObjectId _oid, string _ApplicationNameDisplayed)
        {
            // Stays empty for a null id, an object without an extension dictionary, or a
            // dictionary without this key.
            List<TypedValue> Result = new List<TypedValue>();
            if (_oid != ObjectId.Null)
            {
                Database _zeichnung = _oid.Database;
                using (Transaction Trans = _zeichnung.TransactionManager.StartTransaction())
                {
                    DBObject Objekt = Trans.GetObject(_oid, OpenMode.ForRead);

                    if (Objekt.ExtensionDictionary != ObjectId.Null)
                    {
                        ObjectId DictionaryId = Objekt.ExtensionDictionary;
                        DBObject Dict = Trans.GetObject(DictionaryId, OpenMode.ForRead);
                        DBDictionary dictionary = Dict as DBDictionary;

                        // The name is an entry key in the object's extension dictionary. It is not
                        // a registered application name for classic xdata.
                        if (dictionary.Contains(_ApplicationNameDisplayed))
                        {
                            ObjectId xrecObj = dictionary.GetAt(_ApplicationNameDisplayed);
                            Xrecord xrec = Trans.GetObject(xrecObj, OpenMode.ForRead) as Xrecord;

                            // The values are copied into a new list so they remain usable after
                            // the buffer and the transaction are disposed.
                            using (ResultBuffer ResBuf = xrec.Data)
                            foreach (TypedValue TpVal in ResBuf)
                            {
                                Result.Add(TpVal);
                            }
                            xrec.Close();
                        }
                        Dict.Close();
                        Objekt.Close();
                    }
                    // Committing a read-only transaction ends it without changes. Disposing it
                    // uncommitted would abort it instead.
                    Trans.Commit();
                }
            }
            return Result;
        }

        /// <summary>
        /// Erstellt einen neuen Dictionary mit Xdaten an einem Objekt.
        /// </summary>
        /// <param name="_oid">ID am Objekt wo der erweiterte Datensatz angehängt wird.</param>
        /// <param name="_ApplicationNameDisplayed">Sichtbarer Name des Benutzers unter welchem der Datensatz abgelegt wird.</param>
        /// <param name="_Datas">Objekte welche Freiwillige Daten enthalten welche ins Xdictionary geschrieben werden.</param>
        /// <remarks>Nur zu verwenden bei OEM's bzw.: Nicht beim Laden einer Zeichnung.</remarks>
        public static void AppendXDictAt(ObjectId _oid, string _ApplicationNameDisplayed, object[] _Datas)
        {
            // A null id does nothing: no exception, no dictionary.
            if (_oid != ObjectId.Null)
            {
                Database _zeichnung = _oid.Database;
                using (Transaction Trans = _zeichnung.TransactionManager.StartTransaction())
                {
                    DBObject Objekt = Trans.GetObject(_oid, OpenMode.ForWrite);
                    Xrecord XRec = MakeXRecord(_Datas);
                    // es wird nur bei nichtvorhanbensein erstellt
                    if (Objekt.ExtensionDictionary == ObjectId.Null)
                    {
                        Objekt.CreateExtensionDictionary();
                    }
                    ObjectId DictionaryId = Objekt.ExtensionDictionary;
                    DBObject Dict = Trans.GetObject(DictionaryId, OpenMode.ForWrite);
                    DBDictionary dictionary = Dict as DBDictionary;
                    // SetAt replaces an entry that already has this key, so writing twice under
                    // one name keeps only the last record.
                    dictionary.SetAt(_ApplicationNameDisplayed, XRec);
                    // The new record must be registered with the transaction after SetAt gives it
                    // an owner, so that it is committed along with the dictionary.
                    Trans.AddNewlyCreatedDBObject(XRec, true);
                    Dict.Close();
                    Objekt.Close();
                    Trans.Commit();
                }
            }
        }

        /// <summary>
        /// Erstellt einen neuen Dictionary mit Xdaten an einem Objekt.
        /// </summary>
        /// <param name="_oid">ID am Objekt wo der erweiterte Datensatz angehängt wird.</param>
        /// <param name="_ApplicationNameDisplayed">Sichtbarer Name des Benutzers unter welchem der Datensatz abgelegt wird.</param>
        /// <param name="_Datas">TypedValue Array welches ins Xdictionary geschrieben wird.</param>
        /// <remarks>Nur zu verwenden bei OEM's bzw.: Nicht beim Laden einer Zeichnung.</remarks>
        public static void AppendXDictAt(ObjectId _oid, string _ApplicationNameDisplayed, TypedValue[] _Datas)
        {
            // Unlike the object[] overload, there is no null-id check here. A null id fails when
            // its Database is accessed.
            Database _zeichnung = _oid.Database;
            using (Transaction Trans = _zeichnung.TransactionManager.StartTransaction())
            {
                DBObject Objekt = Trans.GetObject(_oid, OpenMode.ForWrite);
                Xrecord XRec = MakeXRecord(_Datas);
                // Objekt.CreateExtensionDictionary() wird nur bei Nichtvorhanden erstellt
                Objekt.CreateExtensionDictionary();
                ObjectId DictionaryId = Objekt.ExtensionDictionary;
                DBObject Dict = Trans.GetObject(DictionaryId, OpenMode.ForWrite);
                DBDictionary dictionary = Dict as DBDictionary;
                dictionary.SetAt(_ApplicationNameDisplayed, XRec);
                Trans.AddNewlyCreatedDBObject(XRec, true);
                Dict.Close();
                Objekt.Close();
                Trans.Commit();
            }
        }

        /// <summary>
        /// Erstellt einen neuen Dictionary mit Xdaten an einem Objekt.
        /// </summary>
        /// <param name="_oid">ID am Objekt wo der erweiterte Datensatz angehängt wird.</param>
        /// <param name="_ApplicationNameDisplayed">Sichtbarer Name des Benutzers unter welchem der Datensatz abgelegt wird.</param>
        /// <param name="_Datas">ResultBuffer welcher an das Xdictionary angehängt wird.</param>
        /// <remarks>Nur zu verwenden bei OEM's bzw.: Nicht beim Laden einer Zeichnung.</remarks>
        public static void AppendXDictAt(ObjectId _oid, string _ApplicationNameDisplayed, ResultBuffer _Datas)
        {
            // No null-id check here either. The same replace-on-same-key behaviour applies as in
            // the other overloads.
            Database _zeichnung = _oid.Database;
            using (Transaction Trans = _zeichnung.TransactionManager.StartTransaction())
            {
                DBObject Objekt = Trans.GetObject(_oid, OpenMode.ForWrite);
                Xrecord XRec = MakeXRecord(_Datas);
                // Objekt.CreateExtensionDictionary() wird nur bei Nichtvorhanden erstellt
                Objekt.CreateExtensionDictionary();
                ObjectId DictionaryId = Objekt.ExtensionDictionary;
                DBObject Dict = Trans.GetObject(DictionaryId, OpenMode.ForWrite);
                DBDictionary dictionary = Dict as DBDictionary;
                dictionary.SetAt(_ApplicationNameDisplayed, XRec);
                Trans.AddNewlyCreatedDBObject(XRec, true);
                Dict.Close();
                Objekt.Close();
                Trans.Commit();
            }

        }

        /// <summary>
        /// Macht aus einen Objekt Array ein XRecord Objekt, welches als Xdata angefügt werden kann.
        /// </summary>
        /// <param name="_datas">Objekte welche Freiwillige Daten enthalten welche ins Xrecord geschrieben werden.</param>
        /// <returns>XRecord Objekt</returns>
        /// <example>
        /// Private classInternalData As data_Window
        /// Private XRec As Xrecord
        /// Private ResultBuffer As ResultBuffer
        /// XRec = MakeXRecord(larg, wide, thick, corne, _
        /// borderID, classInternalData)
        /// </example>
        public static Xrecord MakeXRecord(object[] _datas)
        {
            Xrecord Rec = new Xrecord();
            ResultBuffer rb = new ResultBuffer();
            foreach (object myData in _datas)
            {
                // Integers are written with DxfCode.Int32. Use the overload with _IntAsDxfCode to
                // write them with another code, for example Int64.
                rb.Add(GetTypedValue(myData, false, (int)DxfCode.Int32));
            }
            Rec.Data = rb;
            return Rec;
        }

        /// <summary>
        /// Macht aus einen ResultBuffer ein XRecord Objekt, welches als Xdata angefügt werden kann.
        /// </summary>
        /// <param name="_rb">ResultBuffer welcher geschrieben wird.</param>
        /// <returns>XRecord Objekt</returns>
        /// <example>
        /// Private classInternalData As data_Window
        /// Private XRec As Xrecord
        /// Private ResultBuffer As ResultBuffer
        /// XRec = MakeXRecord(ref ResultBuffer)
        /// </example>
        public static Xrecord MakeXRecord(ResultBuffer _rb)
        {
            Xrecord Rec = new Xrecord();
            // The buffer is assigned as given, so its value order and type codes are stored
            // unchanged.
            Rec.Data = _rb;
            return Rec;
        }

        /// <summary>
        /// Macht aus einen TypedValue Array ein XRecord Objekt, welches als Xdata angefügt werden kann.
        /// </summary>
        /// <param name="_datas">TypedValue Array welches geschrieben wird.</param>
        /// <returns>XRecord Objekt</returns>
        /// <example>
        /// Private classInternalData As data_Window
        /// Private XRec As Xrecord
        /// Private ResultBuffer As ResultBuffer
        /// XRec = MakeXRecord(ref TypeValue[])
        /// </example>
        public static Xrecord MakeXRecord(TypedValue[] _datas)
        {
            Xrecord Rec = new Xrecord();
            ResultBuffer rb = new ResultBuffer();
            // The values are added in array order. Readers such as GetXdata return them in the
            // same order.
            foreach (TypedValue myData in _datas)
            {
                rb.Add(myData);
            }
            Rec.Data = rb;
            return Rec;
        }

        /// <summary>
        /// Macht aus einen Objekt Array ein XRecord Objekt, welches als Xdata angefügt werden kann.
        /// </summary>
        /// <param name="_datas">Objekte welche Freiwillige Daten enthalten welche ins Xrecord geschrieben werden.</param>
        /// <param name="_IntAsDxfCode">DxfCode welcher beim Schreiben der Integer-Zahlen verwendet werden soll.</param>
        /// <returns>XRecord Objekt</returns>
        /// <example>
        /// Private classInternalData As data_Window
        /// Private XRec As Xrecord
        /// Private ResultBuffer As ResultBuffer
        /// XRec = MakeXRecord(larg, wide, thick, corne, _
        /// borderID, classInternalData, (int)DxfCode.Int64)
        /// </example>
        public static Xrecord MakeXRecord(object[] _datas, int _IntAsDxfCode)
        {
            Xrecord Rec = new Xrecord();
            ResultBuffer rb = new ResultBuffer();
            foreach (object myData in _datas)
            {
                // Every element goes through GetTypedValue with the caller's integer code. The
                // false argument is the same as in the Int32 overload.
                rb.Add(GetTypedValue(myData, false, _IntAsDxfCode));
            }
            Rec.Data = rb;
            return Rec;
        }
        #endregion

        // Helper methods

        /// <summary>
        /// Getter für XHandle
        /// </summary>
        public static string ObjectID2Handle(ObjectId _oID)
        {
            // Casting to Entity means the id must refer to an entity. Non-graphical objects such
            // as dictionaries throw InvalidCastException here.
            string ReturnString = "";
            using (Transaction Trans = _oID.Database.TransactionManager.StartTransaction())
            {
                Entity ent = (Entity)Trans.GetObject(_oID, OpenMode.ForRead);
                // Handle.ToString gives hexadecimal text, the same form Handle2ObjectID parses
                // with base 16.
                ReturnString = ent.Handle.ToString();
                ent.Close();
                ent.Dispose();
            }
            return ReturnString;
        }

        /// <summary>
        /// Getter für ObjectID
        /// </summary>
        public static ObjectId Handle2ObjectID(string _handleStr)
        {
            try
            {
                // Parses the text as hexadecimal, for example "2A" becomes 42. Text that is empty,
                // not hex, or too large for a long falls into the catch.
                Handle _handle = new Handle(Convert.ToInt64(_handleStr, 16));
                // Always looks up the working database, which need not be the database the handle
                // was taken from.
                Database _zeichnung = HostApplicationServices.WorkingDatabase;
                // false asks not to create an id for a handle that is unknown. An unknown handle
                // throws and ends in the catch.
                return _zeichnung.GetObjectId(false, _handle, 0);
            }
            catch
            {

            }
            // Any failure returns a default ObjectId, which equals ObjectId.Null, so callers
            // compare against that.
            return new ObjectId();

        }

    }
}
