/*
 * Builds track-axis curves in the drawing from a chain of tangent vertices. The first constructor,
 * when asked for a new axis, walks the chain corner by corner. For each interior vertex it shows
 * the two adjacent legs as temporary vectors and asks which construction to use. It then hands the
 * vertices to the matching curve class, which prompts and draws on its own. The second constructor
 * instead asks for two radii and a clothoid parameter and draws a single clothoid. Transaction and
 * editor are held in static fields, so every instance shares the values set by the latest
 * constructor.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using DALNEVAN.CurveObject;
using DALNEVAN.Klothoiden;
using DALNEVAN.Helper;

namespace DALNEVAN.GleisachseObject
{
    public class clGleisachse
    {

        #region winkelconstanten
        private const double PI = System.Math.PI;
        private const double PI2 = PI * 2;
        private const double PI12 = PI / 2;
        private const double PI32 = PI * 3 / 2;
        #endregion

        Autodesk.AutoCAD.DatabaseServices.Database _db;
        /// <summary>
        /// Static: each new instance overwrites these for all instances.
        /// </summary>
        static Autodesk.AutoCAD.DatabaseServices.Transaction _tr;
        static Autodesk.AutoCAD.EditorInput.Editor _ed;

        public System.Collections.Generic.List<CurveObject.CurveObject> _Curven;

        /// <summary>
        /// Shown when the chosen construction needs more vertices after the corner than the chain
        /// has left.
        /// </summary>
        private const string _ZuWenigePunkte = "\nFür diese Kurve fehlen weitere Tangentenpunkte.";


        public clGleisachse(
            System.Collections.Generic.List<subPolyLine.mVertex> _ga,
            Boolean _New,
            Autodesk.AutoCAD.EditorInput.Editor _e,
            Autodesk.AutoCAD.DatabaseServices.Database _d
            )
        {
            _db = _d;
            // TopTransaction is the innermost open transaction and is null when none is open.
            _tr = _db.TransactionManager.TopTransaction;
            _ed = _e;
            // With _New false only the context is stored and nothing is built.
            if (_New == true)
            {
                CreateAchseVonTangente(_ga);
            }
            else
            {
            }
        }

        public clGleisachse(
            Autodesk.AutoCAD.EditorInput.Editor _e,
            Autodesk.AutoCAD.DatabaseServices.Database _d
            )
        {
            _db = _d;
            _tr = _db.TransactionManager.TopTransaction;
            _ed = _e;

            // The three values give the clothoid arc between the two radii, drawn in the
            // clothoid's own coordinates. Any status other than OK ends the constructor.
            PromptDoubleResult _r = DwgHelper.BenutzerAbfragen.GetReal(_ed, "Radius-1:", false, true, new System.Collections.Generic.List<string>(new string[] { "eXit" }));
            if(_r.Status != PromptStatus.OK) return;
            double _R1 = _r.Value;
            
            _r = DwgHelper.BenutzerAbfragen.GetReal(_ed, "Radius-2:", false, true, new System.Collections.Generic.List<string>(new string[] { "eXit" }));
            if (_r.Status != PromptStatus.OK) return;
            double _R2 = _r.Value;

            _r = DwgHelper.BenutzerAbfragen.GetReal(_ed, "Parameter-A:", false, true, new System.Collections.Generic.List<string>(new string[] { "eXit" }));
            if (_r.Status != PromptStatus.OK) return;

            // The prompted parameter goes in before the two radii; the clothoid is drawn straight
            // into the database and not kept.
            new currentKlothoide(true, (short)InternalKlothoideType.Klothoide, _r.Value, _R1, _R2, true).Draw(_db);


        }


        private void CreateAchseVonTangente(
            System.Collections.Generic.List<subPolyLine.mVertex> _ga)
        {

            Point3d _T1, _T2, _T3, _T4;

            // Only interior vertices become corners, so a chain of fewer than three vertices
            // builds nothing. Example: 5 vertices give corners 1, 2 and 3, each with its
            // predecessor and successor; the cases below may move the index further.
            for (
                int _lcT2 = 1;
                _lcT2 < _ga.Count - 1;
                _lcT2++)
            {
                _T1 = _ga[_lcT2 - 1].Position;
                _T2 = _ga[_lcT2].Position;
                _T3 = _ga[_lcT2 + 1].Position;



                // AutoCAD colour 3 (green) marks the incoming leg and 1 (red) the outgoing one;
                // these are temporary graphics, not entities.
                _ed.DrawVector(_T1, _T2, 3, false);
                _ed.DrawVector(_T2, _T3, 1, false);




                // The answer is read as a nullable KonstruktionTyp; a value with no case below
                // leaves the switch without building anything and the loop goes on to the next
                // corner.
                switch ((KonstruktionTyp?)DwgHelper.BenutzerAbfragen.GetKWordByEnum(
                        _ed,
                        "Welche Kurve soll konstruiert werden=",
                        typeof(KonstruktionTyp),
                        KonstruktionTyp.Verbundkurve))
                {
                    // Esc ends the construction.
                    case null:
                        return;
                    case KonstruktionTyp.Verbundkurve:
                        // Uses only the corner and its two neighbours, so the index moves on by
                        // one as usual.
                        new Verbundkurve(_ed, _db, _T1, _T2, _T3);
                        break;
                    case KonstruktionTyp.Wendeklothoide:
                       // These types use one or two vertices beyond the corner. The index is then
                       // advanced so the vertices they use are not built again. Near the end of
                       // the chain there may be no such vertex: the corner is asked again.
                       if (_lcT2 + 2 >= _ga.Count) { _ed.WriteMessage(_ZuWenigePunkte); _lcT2--; break; }
                       _T4 = _ga[_lcT2 + 2].Position;
                        new Wendeklothoide(_ed, _db, _T1, _T2, _T3,_T4);
                        _lcT2++;
                        break;
                    case KonstruktionTyp.KorbBogen:
                        if (_lcT2 + 2 >= _ga.Count) { _ed.WriteMessage(_ZuWenigePunkte); _lcT2--; break; }
                        _T4 = _ga[_lcT2 + 2].Position;
                        new Korbbogen(_ed, _db, _T1, _T2, _T3, _T4);
                        _lcT2++;
                        break;
                    case KonstruktionTyp.Eiklothoide:
                        // The egg curve uses two vertices beyond the corner. Example: 6 vertices,
                        // corner 2: 2 + 3 = 5 < 6, vertices 1 to 5 are used, the index becomes 4,
                        // then 5 after the loop step, and 5 < 5 fails, so the loop ends.
                        if (_lcT2 + 3 >= _ga.Count) { _ed.WriteMessage(_ZuWenigePunkte); _lcT2--; break; }
                        _T4 = _ga[_lcT2 + 2].Position;
                        Point3d _T5 = _ga[_lcT2 + 3].Position;
                        new Eikurve(_ed, _db, _T1, _T2, _T3, _T4, _T5);
                        // The next corner is the last vertex this curve used, so the following
                        // curve starts on this curve's final leg; Wendeklothoide and KorbBogen
                        // give the same result with their advance of one.
                        _lcT2 = _lcT2 + 2;
                        break;
                    
                }


            }
        }
    }
}
