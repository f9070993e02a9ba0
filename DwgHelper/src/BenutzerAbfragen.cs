using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;


namespace DwgHelper
{
    /// <summary>
    /// Static prompt helpers. Every method takes the Editor to prompt on, so none of them depends
    /// on the active document.
    /// </summary>
    public static class BenutzerAbfragen
    {
        public enum JaNeinAbbruch
        {
            Ja = 1,
            Nein,
            Abbruch
        }
        /// <summary>
        /// eXit is 0, which makes it default(JaNeinExit). Ja and Nein keep the values 1 and 2,
        /// matching the other two enums.
        /// </summary>
        public enum JaNeinExit
        {
            Ja = 1,
            Nein,
            eXit = 0
        }
        public enum JaNein
        {
            Ja = 1,
            Nein
        }

        /// <summary>
        /// Se preguntan al usuario los enumerados de un tipo y devuelve el objeto.
        /// </summary>
        /// <param name="_Message">El mensaje que se le muestra al usuario.</param>
        /// <param name="_EnumType">El tipo del enum para enumerarlo.</param>
        /// <param name="_DefaultItem">Pregunta por el elemento por defecto del enum.</param>
        /// <returns>un elemento de ese enum.</returns>
        public static object GetKWordByEnum(Editor _ed, string _Message, Type _EnumType, object _DefaultItem)
        {
            // Returns null unless the prompt ends with OK, so callers must check for null before
            // casting. If _DefaultItem is not a defined member, Enum.GetName returns null and no
            // keyword is preset as default.
            string DefName = Enum.GetName(_EnumType, _DefaultItem);
            object Resultado = null;
            string[] Names = Enum.GetNames(_EnumType);
            PromptKeywordOptions pKeyOpts = new PromptKeywordOptions(_Message);
            // A member named "None" is never offered as a keyword. It can still be passed as the
            // default, but the user cannot type it.
            foreach (string name in Names) if (name != "None") pKeyOpts.Keywords.Add(name);
            pKeyOpts.Keywords.Default = DefName;
            pKeyOpts.AppendKeywordsToMessage = true;
            PromptResult pKeyRes = _ed.GetKeywords(pKeyOpts);
            if (pKeyRes.Status == PromptStatus.OK)
            {
                // The keyword global names are the enum member names, so the string returned by
                // the prompt parses straight back to the member.
                Resultado = Enum.Parse(_EnumType, pKeyRes.StringResult);
            }
            return Resultado;
        }

        /// <summary>
        /// Fragt einen der Angegebenen Schlüsselwörter ab.
        /// </summary>
        /// <param name="_Message">Zu verwendende Meldung</param>
        /// <param name="_KeyWords">Liste von Schlüsselwörtern</param>
        /// <returns>Antwort vom Editor</returns>
        public static PromptResult GetKWord(Editor _ed, string _Message, List<string> _KeyWords)
        {
            PromptKeywordOptions pKeyOpts = new PromptKeywordOptions(_Message);
            foreach (string KeyWord in _KeyWords)
            {
                pKeyOpts.Keywords.Add(KeyWord);
            }
            // The first keyword always becomes the default, so the list must contain at least one
            // entry, or Keywords[0] throws.
            pKeyOpts.Keywords.Default = pKeyOpts.Keywords[0].GlobalName;
            pKeyOpts.AppendKeywordsToMessage = true;
            return _ed.GetKeywords(pKeyOpts);
        }

        /// <summary>
        /// Fragt den Benutzer nach einer Auswahl einer Polylinie.
        /// </summary>
        /// <param name="_Message">Aufgabenbeschreibung für den Benutzer.</param>
        /// <returns>Object Id der gewählten Polylinie.</returns>
        public static ObjectId SelectPolyline(Editor _ed, string _Message)
        {
            ObjectId Resultado = ObjectId.Null;

            PromptEntityOptions PrEtOp = new PromptEntityOptions(_Message);
            PrEtOp.SetRejectMessage("\nKeine Polylinie gewählt!\n" + _Message);
            // The exact-match flag is true, so only Polyline2d itself is accepted. Lightweight
            // Polyline objects are rejected here, unlike the overload with a pick point.
            PrEtOp.AddAllowedClass(typeof(Polyline2d), true);

            PromptEntityResult Selected = _ed.GetEntity(PrEtOp);

            if (Selected.Status == PromptStatus.OK)
            {
                Resultado = Selected.ObjectId;
            }

            return Resultado;
        }

        /// <summary>
        /// Fragt den Benutzer nach einer Auswahl einer Polylinie.
        /// </summary>
        /// <param name="_Message">Aufgabenbeschreibung für den Benutzer.</param>
        /// <returns>Object Id der gewählten Polylinie.</returns>
        public static ObjectId SelectPolyline(Editor _ed, string _Message, out Point3d _pickPoint)
        {
            // The pick point stays at the origin when the prompt is not OK. Test the returned id
            // against ObjectId.Null rather than the point.
            _pickPoint = new Point3d();
            ObjectId Resultado = ObjectId.Null;

            PromptEntityOptions PrEtOp = new PromptEntityOptions(_Message);
            PrEtOp.SetRejectMessage("\nKeine Polylinie gewählt!\n" + _Message);
            // Here exact match is false, so classes derived from Polyline and Polyline2d are
            // accepted as well.
            PrEtOp.AddAllowedClass(typeof(Polyline), false);
            PrEtOp.AddAllowedClass(typeof(Polyline2d), false);

            PromptEntityResult Selected = _ed.GetEntity(PrEtOp);

            if (Selected.Status == PromptStatus.OK)
            {
                _pickPoint = Selected.PickedPoint;
                Resultado = Selected.ObjectId;
            }

            return Resultado;

        }

        /// <summary>
        /// Fragt den Benutzer nach einer Eingabe einer Dezimalzahl mit Text für die Keywords.
        /// </summary>
        /// <param name="_Message">Aufgabenbeschreibung für den Benutzer.</param>
        /// <param name="_allowNegative">Negative Zahl erlaubt.</param>
        /// <param name="_allowNull">Null erlaubt.</param>
        /// <param name="_Keywords">Liste von Keywörter, welche die Rückmeldung Text erlaubt.</param>
        /// <returns>PromptDoubleResult</returns>
        public static PromptDoubleResult GetReal(Editor _ed, string _Message, bool _allowNegative, bool _allowNull, List<string> _Keywords)
        {
            // NaN is the "no default value" marker understood by the full overload.
            return GetReal(_ed, _Message, _allowNegative, _allowNull, double.NaN, _Keywords);
        }

        /// <summary>
        /// Fragt den Benutzer nach einer Eingabe einer Dezimalzahl ohne optionale Auswahl.
        /// </summary>
        /// <param name="_Message">Aufgabenbeschreibung für den Benutzer.</param>
        /// <param name="_allowNegative">Negative Zahl erlaubt.</param>
        /// <param name="_allowNull">Null erlaubt.</param>
        public static double GetReal(Editor _ed, string _Message, bool _allowNegative, bool _allowNull)
        {
            // Returns NaN on cancel or any other non-OK status. Test it with double.IsNaN, because
            // NaN == NaN is false.
            return GetReal(_ed, _Message, _allowNegative, _allowNull, double.NaN);
        }

        /// <summary>
        /// Fragt den Benutzer nach einer Eingabe einer Dezimalzahl mit Vorgabewert.
        /// </summary>
        /// <param name="_Message">Aufgabenbeschreibung für den Benutzer.</param>
        /// <param name="_allowNegative">Negative Zahl erlaubt.</param>
        /// <param name="_allowNull">Null erlaubt.</param>
        /// <param name="_Vorgabe">Vorgabewert der zu wählen wäre.</param>
        /// <returns>Dezimalzahl</returns>
        public static double GetReal(Editor _ed, string _Message, bool _allowNegative, bool _allowNull, double _Vorgabe)
        {
            PromptDoubleOptions PrDOp = new PromptDoubleOptions(_Message);
            PrDOp.AllowNegative = _allowNegative;
            PrDOp.AllowZero = _allowNull;
            PromptDoubleResult PrDRes;
            // With a default value, pressing Enter returns that default (AllowNone true). Without
            // one, empty input is refused and the prompt repeats.
            if (!double.IsNaN(_Vorgabe))
            {
                PrDOp.DefaultValue = _Vorgabe;
                PrDOp.UseDefaultValue = true;
                PrDOp.AllowNone = true;
            }
            else
            {
                PrDOp.AllowNone = false;
            }
            PrDRes = _ed.GetDouble(PrDOp);
            if (PrDRes.Status != PromptStatus.OK)
                return double.NaN;
            return PrDRes.Value;
        }

        /// <summary>
        /// Fragt den Benutzer nach einer Eingabe einer Dezimalzahl mit Vorgabewert und Keywörter für Text.
        /// </summary>
        /// <param name="_Message">Aufgabenbeschreibung für den Benutzer.</param>
        /// <param name="_allowNegative">Negative Zahl erlaubt.</param>
        /// <param name="_allowNull">Null erlaubt.</param>
        /// <param name="_Vorgabe">Vorgabewert der zu wählen wäre.</param>
        /// <param name="_Keywords">Liste von Keywörter, welche die Rückmeldung Text erlaubt.</param>
        /// <returns>PromptDoubleResult</returns>
        public static PromptDoubleResult GetReal(Editor _ed, string _Message, bool _allowNegative, bool _allowNull, double _Vorgabe,
            List<string> _Keywords)
        {
            PromptDoubleOptions PrDOp = new PromptDoubleOptions(_Message);
            foreach (string Keyword in _Keywords)
            {
                PrDOp.Keywords.Add(Keyword);
            }
            // The keywords are appended to the message only when some exist, so an empty list
            // leaves the message unchanged.
            if (_Keywords.Count > 0)
                PrDOp.AppendKeywordsToMessage = true;
            PrDOp.AllowNegative = _allowNegative;
            PrDOp.AllowZero = _allowNull;
            if (!double.IsNaN(_Vorgabe))
            {
                PrDOp.DefaultValue = _Vorgabe;
                PrDOp.UseDefaultValue = true;
                PrDOp.AllowNone = true;
            }
            else
            {
                PrDOp.AllowNone = false;
            }
            // The caller must read Status. On PromptStatus.Keyword, StringResult holds the chosen
            // keyword and Value is not meaningful.
            return _ed.GetDouble(PrDOp);
        }
        
        /// <summary>
        /// Wählt ein BlockRefernce Element aus (nach Benutzereingabe).
        /// </summary>
        /// <param name="_Message">Die Meldung welche der User sehen wird.</param>
        /// <param name="_RejectMessage">Rückweisungsmeldung, wenn falsches Element gewählt wurde.</param>
        /// <param name="_ExactMatch">Entscheidet, ob das Objekt exakt der Klasse entsprechen muss.</param>
        /// <param name="TransMatrix">Die Transformationsmatrix (Translation, Rotation, Skalierung)
        /// des Elements in das Benutzer-Koordinatensystem (UCS).</param>
        /// <param name="ContainerObjects">Liste von Eigentümern des Elements.</param>
        /// <param name="_SelectedBlockRefId">Die ObjectID des ausgewählten BlockRefernce Elements.</param>
        /// <returns>PromptNestedEntityResult</returns>
        public static PromptNestedEntityResult SelectNestedBlockReference(string _Message, string _RejectMessage,
            bool _ExactMatch, out Matrix3d TransMatrix, out List<ObjectId> ContainerObjects, out ObjectId _SelectedBlockRefId,
            Editor _ed)
        {
            // Prompts in a loop until a block reference is identified or the user cancels. Any
            // other non-OK status, or a pick that is not inside a block reference, prompts again
            // without a message.
            ObjectId BlockRefId = ObjectId.Null;
            PromptNestedEntityResult Selected = null;
            bool Accepted = false;
            PromptNestedEntityOptions EntOpts = new PromptNestedEntityOptions(_Message);
            List<ObjectId> BlockrefContainers = new List<ObjectId>();
            // A plane-to-world matrix with normal (0,0,1) is the identity. It stays the identity
            // when the pick lands on an attribute, so the final product then equals
            // Selected.Transform.
            Matrix3d CompundUCStoWCS = Matrix3d.PlaneToWorld(new Vector3d(0, 0, 1));
            
            do
            {
                Selected = _ed.GetNestedEntity(EntOpts);

                if (Selected.Status == PromptStatus.OK)
                {
                    ObjectId EntityId = Selected.ObjectId;
                    Database Db = EntityId.Database;
                    using (Transaction Trans = Db.TransactionManager.StartTransaction())
                    {
                        DBObject Ent = Trans.GetObject(EntityId, OpenMode.ForRead);

                        // GetContainers lists the containers innermost first. Index 0 is the block
                        // reference that directly holds the picked entity, and the later entries
                        // are its outer containers.
                        ObjectId[] nestedEnts = Selected.GetContainers();
                        // The type comparison is exact, so only AttributeReference itself takes
                        // this branch. An attribute's owning reference is its owner; the
                        // containers are only the references around that one.
                        if (Ent.GetType() == typeof(AttributeReference))
                        {
                            BlockRefId = Ent.OwnerId;
                            Accepted = true;
                            for (int i = 0; i < nestedEnts.Length; i++)
                            {
                                BlockrefContainers.Add(nestedEnts[i]);
                            }
                        }
                        else
                        {
                            if (nestedEnts.Length > 0)
                            {
                                DBObject ent2 = Trans.GetObject(nestedEnts[0], OpenMode.ForRead);
                                // An exact type check, so classes derived from BlockReference do
                                // not qualify and the loop prompts again.
                                if (ent2.GetType() == typeof(BlockReference))
                                {
                                    BlockRefId = nestedEnts[0];
                                    Accepted = true;
                                    BlockReference br = (BlockReference)ent2;
                                    // speichern der compound matix zum koordinatensystem
                                    CompundUCStoWCS = br.CompoundObjectTransform.Inverse();
                                    for (int i = 1; i < nestedEnts.Length; i++)
                                    {
                                        BlockrefContainers.Add(nestedEnts[i]);
                                    }
                                }
                                ent2.Close();
                            }
                        }
                        Ent.Close();
                    }
                }
                else
                {
                    // Cancel ends the loop without a selection. The outputs are then an
                    // ObjectId.Null id and an empty container list.
                    if (Selected.Status == PromptStatus.Cancel) Accepted = true; // "nur eine selbstverständlichkeit"
                }
            }
            while (!Accepted);
            // Ausgabe der Parameter:
            // Block Referenz ObjectID
            _SelectedBlockRefId = BlockRefId;
            // Liste von Containern
            ContainerObjects = BlockrefContainers;
            // Transformationsmatrix vom kompletten Container zum BlockReference Element
            TransMatrix = Selected.Transform;
            // This also runs after a cancel, using whatever Transform the cancelled result
            // carries.
            TransMatrix = TransMatrix.PostMultiplyBy(CompundUCStoWCS);
            return Selected;

        }

        /// <summary>
        /// Der User sollte auswählen. Der Rückgabewert ist nur dann Brauchbar wenn _was als Typ nicht enthalten ist!
        /// </summary>
        /// <param name="_was">Typ was ausgewählt werden soll z.B. typeof(BlockReference)</param>
        /// <param name="_Message">Was der User lesen soll</param>
        /// <param name="_RejectMessage">Wenn ein nicht erwünschtes Objekt ausgewählt wird.</param>
        /// <param name="_ExactMatch">muss das ausgewählte objekt exackt der typ sein?</param>
        /// <returns>PromptNestedEntityResult</returns>
        public static PromptNestedEntityResult Nentsel(Type _was, string _Message, string _RejectMessage, bool _ExactMatch, Editor _ed)
        {
            // Returns after an accepted pick or after a cancel. Callers must check Status, because
            // a cancel also ends the loop.
            PromptNestedEntityResult NestedResult = null;
            bool Accepted = false;
            PromptNestedEntityOptions EntOpts = new PromptNestedEntityOptions(_Message);
            do
            {
                NestedResult = _ed.GetNestedEntity(EntOpts);
                if (NestedResult.Status == PromptStatus.OK)
                {
                    ObjectId EntityId = NestedResult.ObjectId;
                    Database Db = EntityId.Database;
                    using (Transaction Trans = Db.TransactionManager.StartTransaction())
                    {
                        DBObject Ent = Trans.GetObject(EntityId, OpenMode.ForRead);

                        if (_was == typeof(BlockReference))
                        {
                            // For BlockReference, the innermost container is tested, not the
                            // picked entity. A pick outside any reference asks again.
                            ObjectId[] topEnts = NestedResult.GetContainers();
                            if (topEnts.Length == 0) continue;
                            DBObject ent2 = Trans.GetObject(topEnts[0], OpenMode.ForRead);
                            // An exact type check. No reject message is written on this path; the
                            // prompt simply repeats.
                            if (ent2.GetType() == _was)
                                Accepted = true;
                            ent2.Close();
                        }
                        else
                        {
                            // With _ExactMatch false, an entity of type _was itself or of a derived
                            // type passes.
                            if ((_ExactMatch && Ent.GetType() == _was) || // Exakt Ent vom Typ _was oder
                                (!_ExactMatch && _was.IsInstanceOfType(Ent))) // Ent kommt aus Vererbung Typ _was
                                    Accepted = true;
                            else
                                _ed.WriteMessage(_RejectMessage);
                        }
                        Ent.Close();
                    }
                }
                else
                {
                    if (NestedResult.Status == PromptStatus.Cancel) Accepted = true; // "nur eine selbstverständlichkeit"
                }
            }
            while (!Accepted);
            return NestedResult;
        }
    }
}
