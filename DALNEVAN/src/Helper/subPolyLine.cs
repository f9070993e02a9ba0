/*
 * Reads the vertices of a 2D polyline, in enumeration order, into value structs. Each struct holds
 * the vertex's running index, position, bulge, object id and its XData for
 * DALNEVANConstanten.ApplicationName. Reading happens in a separate transaction that is never
 * committed.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace DALNEVAN.Helper
{
    public static class subPolyLine
    {
        public struct mVertex
        {
            public Double Bulge;
            /// <summary>
            /// Holds the zero-based position of the vertex in the list, not a curve parameter.
            /// </summary>
            public Double Parameter;
            public Point3d Position;
            public ObjectId Id;
            public ResultBuffer XDatas;

            public mVertex(double _p, Point3d _point, double _b, ResultBuffer _rb, ObjectId _id)
            {
                Parameter = _p;
                Position = _point;
                Bulge = _b;
                Id = _id;
                XDatas = _rb;
            }
        }

        public static List<mVertex> GetVerticies(Polyline2d _pl)
        {
            List<mVertex> _tempList = new List<mVertex>();

            Int32 pNum = 0;
            using (Transaction t = _pl.Database.TransactionManager.StartTransaction())
            {
                // Each vertex is opened only for reading; the cast assumes every entry is a
                // Vertex2d.
                foreach (ObjectId idVert in _pl)
                {
                    Vertex2d _tempVertex = (Vertex2d)t.GetObject(idVert, OpenMode.ForRead);
                    ResultBuffer _RB = _tempVertex.GetXDataForApplication(DALNEVANConstanten.ApplicationName);
                    mVertex _tmpData = new mVertex(pNum, _tempVertex.Position, _tempVertex.Bulge, _RB, idVert);
                    _tempList.Add(_tmpData);
                    pNum = pNum + 1;
                }
            }
            return _tempList;
        }
    }
}
