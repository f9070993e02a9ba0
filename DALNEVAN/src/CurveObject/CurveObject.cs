/*
 * Declares plain data holders for one curve segment of a polyline: an enum of segment kinds, a
 * value struct bundling radius, length and clothoid parameter, and a class with protected fields
 * for the segment's points, parameters, vertices, length and end tangents. No code here fills or
 * reads these fields.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace DALNEVAN.CurveObject
{
    public enum CurveObjectType
    {
        Gerade,
        Vorbogen,
        Nachbogen,
        Radius
    }

    public struct CurveParameter
    {
        public Double Radius;
        public Double Length;
        public Double CurveParameterA;


        /// <summary>
        /// Arguments map in order to radius, length and parameter A.
        /// </summary>
        public CurveParameter(Double _r, Double _l, Double _a)
        {
            Radius = _r;
            Length = _l;
            CurveParameterA = _a;
        }
    }

    public class CurveObject
    {
        protected CurveObjectType CurveType;
        protected ObjectId ParentPolylineId;
        protected Polyline2d ParentPolyLine;
        protected Point2d StartPoint;
        protected Point2d EndPoint;
        protected double StartParam;
        protected double EndParam;
        protected Double Length;
        protected Vertex2d StartVertex;
        protected Vertex2d EndVertex;
        protected ObjectId StartVertexId;
        protected ObjectId EndVertexId;

        protected CurveParameter Parameter;
        protected Vector3d StartTangente;
        protected Vector3d EndTangente;
    }
}
