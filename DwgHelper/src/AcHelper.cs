/*
 * Reads the block structure of a drawing database. One method collects the block table records
 * that come from attached or overlaid external references; the other collects model-space objects
 * whose runtime type equals a given type. Each opens its own transaction on the database it is
 * given and opens objects read-only, so callers need no transaction of their own.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace DwgHelper
{
    public static class AcHelper
    {
        /// <summary>
        /// The out list is always assigned, and is empty when no record comes from an external or
        /// overlay reference; the return value only reports whether the list has entries.
        /// </summary>
        static public bool HasXrefs(Database _db, out List<ObjectId> _XrefBtrIds)
        {
            List<ObjectId> XrefBtrIds = new List<ObjectId>();
            Boolean bHasXRefs = false ;

            using (Transaction TransAction = _db.TransactionManager.StartTransaction())
            {
                using (BlockTable BlockTable = (BlockTable)TransAction.GetObject(_db.BlockTableId, OpenMode.ForRead))
                {
                    foreach (ObjectId BTRId in BlockTable)
                    {
                        using (BlockTableRecord BlockTableRecord = (BlockTableRecord)TransAction.GetObject(BTRId, OpenMode.ForRead))
                        {
                            if (BlockTableRecord.IsFromExternalReference || BlockTableRecord.IsFromOverlayReference)
                            {
                                XrefBtrIds.Add(BTRId);
                            }
                        }
                    }
                }
            }

            if (XrefBtrIds.Count > 0) bHasXRefs = true ;
            _XrefBtrIds = XrefBtrIds;
            return bHasXRefs ;
        }

        static public List<ObjectId> GetAllNestedBySameType(Database _ndb, Type _was)
        {
            List<ObjectId> all = new List<ObjectId>();
            using (Transaction ndbT = _ndb.TransactionManager.StartTransaction())
            {
                BlockTable ndbBT = (BlockTable)ndbT.GetObject(_ndb.BlockTableId, OpenMode.ForRead);
                // Only model space is searched, so paper space layouts and block definitions are
                // never visited.
                BlockTableRecord ndbbtr = (BlockTableRecord)ndbT.GetObject(ndbBT[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                foreach (ObjectId objId in ndbbtr)
                {
                    DBObject dbo = ndbT.GetObject(objId, OpenMode.ForRead);
                    // This is an exact type comparison, so subclasses do not match; an abstract
                    // base type such as Curve never matches, and only concrete types like Line do.
                    if (dbo.GetType() == _was) all.Add(objId);
                }
            }
            return all;
        }

    }
}
