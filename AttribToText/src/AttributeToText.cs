/*
 * Two AutoCAD commands that edit block attributes, both working on the drawing through the editor
 * and database held by ToolMain.mInitialize. AttributesReName swaps a text fragment in attribute
 * tags and prompts, and optionally in values, in every block definition and its direct references.
 * It unlocks locked layers first and relocks them by name at the end. AttributesToText asks the
 * user for a scope and hands it to AttributeDelete. AttributeDelete gathers the affected block
 * definitions, then copies each matching attribute reference into a plain DBText in the space that
 * holds the reference. It uses CopyObjectProperties for the copy and ReferenceToLayout for the
 * model/paper space filters.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

namespace AttribToText
{
    /// <summary>
    /// Both public commands call _myInit first, before any use of the editor or database.
    /// </summary>
    internal class AttributeToText : acMain.acMain
    {

        /// <summary>
        /// Does a case-sensitive String.Replace of one fragment with another. It runs in three
        /// transactions in a fixed order: unlock layers, rename, relock. The rename pass must run
        /// between the other two so that write opens do not hit locked layers.
        /// </summary>
        public static void AttributesReName()
        {
            _myInit();

            string sTextReplace = "";
            string sTextInsert  = "";
            bool bAttribValue_Rename = false;

            // Both text prompts share this options object, so the second prompt also offers "COD"
            // as its default.
            Autodesk.AutoCAD.EditorInput.PromptStringOptions MyPrompt = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nText, der in den Attributsbezeichnungen ersetzt werden soll: ");
            MyPrompt.DefaultValue = "COD";
            MyPrompt.UseDefaultValue = true;

            Autodesk.AutoCAD.EditorInput.PromptResult res = ToolMain.mInitialize._ed.GetString(MyPrompt);
            if (res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                return;

            sTextReplace = res.StringResult;
            MyPrompt.Message = "\nText, der in den Attributsbezeichnungen eingefügt werden soll: ";
            res = ToolMain.mInitialize._ed.GetString(MyPrompt);
            if (res.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                return;
            sTextInsert = res.StringResult;

            // Only the answer "Ja" turns value replacement on. Cancel, Error and Other abort the
            // command, and any other outcome, such as "Nein", continues with names only.
            Autodesk.AutoCAD.EditorInput.PromptKeywordOptions opt = new Autodesk.AutoCAD.EditorInput.PromptKeywordOptions("\nSollen auch Attributwerte ersetzt werden? ");
            opt.AllowNone = true;
            opt.Keywords.Add("Ja");
            opt.Keywords.Add("Nein");
            opt.Keywords.Default = "Nein";
            opt.AppendKeywordsToMessage = true;

            Autodesk.AutoCAD.EditorInput.PromptResult resAttributesRename = ToolMain.mInitialize._ed.GetKeywords(opt);
            if ((resAttributesRename.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK || (resAttributesRename.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.None  || resAttributesRename.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword))
                    && resAttributesRename.StringResult == "Ja")
            {
                bAttribValue_Rename = true;
            }
            else if (resAttributesRename.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Cancel
                  || resAttributesRename.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Error
                  || resAttributesRename.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Other)
            {
                return;
            }

            // Records the layers this command unlocked, so that only those are relocked afterwards
            // and layers the user had unlocked stay unlocked.
            List<string> lLayersLocked = new List<string>();

            // Opening an entity on a locked layer for write fails in AutoCAD, so all locked layers
            // are unlocked and committed before any attribute is edited.
            using (Transaction tr = ToolMain.mInitialize._db.TransactionManager.StartTransaction())
            {
                LayerTable lt = (LayerTable)tr.GetObject(ToolMain.mInitialize._db.LayerTableId, OpenMode.ForRead);

                foreach (ObjectId ltr in lt)
                {
                    LayerTableRecord ltrec = (LayerTableRecord)tr.GetObject(ltr, OpenMode.ForRead);
                    if (ltrec.IsLocked)
                    {
                        ltrec.UpgradeOpen();
                        ltrec.IsLocked = false;
                        lLayersLocked.Add(ltrec.Name);
                    }
                    ltrec.Close();
                }

                lt.Close();

                tr.Commit();
            }

            // Walks every block table record, layouts included, and edits the attribute
            // definitions it owns.
            using (Transaction tr = ToolMain.mInitialize._db.TransactionManager.StartTransaction())
            {
                BlockTable         bt = (BlockTable)tr.GetObject(ToolMain.mInitialize._db.BlockTableId, OpenMode.ForRead);

                foreach (ObjectId btrId in bt)
                {
                    // Set once the record owns at least one attribute definition. Only then are
                    // its references visited.
                    bool bRefsExists = false;
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead);

                    foreach (ObjectId id in btr)
                    {
                        Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        // Exact type match, so subclasses of AttributeDefinition would not be
                        // renamed.
                        if (ent.GetType() == typeof(AttributeDefinition))
                        {
                            bRefsExists = true;

                            ent.UpgradeOpen();
                            AttributeDefinition ad = (AttributeDefinition)ent;
                            // For example, with "COD" replaced by "KEY", the tag "COD_NR" becomes
                            // "KEY_NR" and the prompt "COD?" becomes "KEY?".
                            ad.Prompt = ad.Prompt.Replace(sTextReplace, sTextInsert);
                            ad.Tag = ad.Tag.Replace(sTextReplace, sTextInsert);
                            if (bAttribValue_Rename)
                                ad.TextString = ad.TextString.Replace(sTextReplace, sTextInsert);
                        }
                        ent.Close();
                    }

                    if (bRefsExists)
                    {
                        // Only direct references are fetched: directOnly true and forceValidity
                        // false. References nested inside other blocks are reached through their
                        // own block definition's pass.
                        ObjectIdCollection ids = btr.GetBlockReferenceIds(true, false);
                        foreach (ObjectId id in ids)
                        {
                            BlockReference br = (BlockReference)tr.GetObject(id, OpenMode.ForWrite);

                            AttributeCollection atts = br.AttributeCollection;
                            foreach (ObjectId idAttr in atts)
                            {
                                AttributeReference at = (AttributeReference)tr.GetObject(idAttr, OpenMode.ForWrite);
                                // Attribute references have no prompt, so only the tag and the
                                // optional value change. Definitions and references therefore keep
                                // matching tags.
                                at.Tag = at.Tag.Replace(sTextReplace, sTextInsert);
                                if (bAttribValue_Rename)
                                    at.TextString = at.TextString.Replace(sTextReplace, sTextInsert);
                                at.Close();
                            }
                            br.Close();
                        }
                    }
                    btr.Close();
                }
                bt.Close();
                tr.Commit();
            }

            // Relocking matches layers by name against the list gathered in the first transaction.
            if (lLayersLocked.Count > 0)
            {
                using (Transaction tr = ToolMain.mInitialize._db.TransactionManager.StartTransaction())
                {
                    LayerTable lt = (LayerTable)tr.GetObject(ToolMain.mInitialize._db.LayerTableId, OpenMode.ForRead);

                    foreach (ObjectId ltr in lt)
                    {
                        LayerTableRecord ltrec = (LayerTableRecord)tr.GetObject(ltr, OpenMode.ForRead);
                        if (lLayersLocked.Contains(ltrec.Name))
                        {
                            ltrec.UpgradeOpen();
                            ltrec.IsLocked = true;
                        }
                        ltrec.Close();
                    }
                    lt.Close();
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Repeats the nested pick until the user chooses a keyword, an attribute option or a
        /// confirmed block, or cancels. It then passes either a keyword (sSetup) or an object id
        /// (idSelected) to AttributeDelete, never both. bDeleteAttributs is passed through
        /// unchanged.
        /// </summary>
        public static void AttributesToText()
        {
            _myInit();

            bool bDeleteAttributs = false;
            bool bWasSelected     = false;
            string sSetup         = "";
            ObjectId idSelected   = ObjectId.Null;

            while (!bWasSelected)
            {
                // A nested pick returns the innermost entity, so picking a block can yield an
                // attribute reference or an entity inside the block definition.
                PromptNestedEntityOptions entOpts = new PromptNestedEntityOptions("\nBlockreferenz oder Attribute einer Blockreferenz wählen, die in Text umgewandelt werden sollen. Ober alle ... ");
                entOpts.Keywords.Add("Alle");
                entOpts.Keywords.Add("Modellbereich");
                entOpts.Keywords.Add("Papierbereich");
                entOpts.AppendKeywordsToMessage = true;

                PromptNestedEntityResult entRes = ToolMain.mInitialize._ed.GetNestedEntity(entOpts);

                // Any status other than OK or Keyword, for example Cancel, leaves the command
                // without converting anything.
                if (entRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK && entRes.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword)
                {
                    bWasSelected = true;
                    return;
                }
                else if (entRes.ObjectId == ObjectId.Null && entRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword)
                {
                    sSetup = entRes.StringResult;
                    bWasSelected = true;
                }
                else if (entRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK && entRes.ObjectId != ObjectId.Null)
                {
                    ObjectId idTarget = entRes.ObjectId;

                    using (Transaction tr = ToolMain.mInitialize._db.TransactionManager.StartTransaction())
                    {
                        DBObject objBase = tr.GetObject(entRes.ObjectId, OpenMode.ForRead);

                        // Exact type check. An attribute reference offers two scopes, while
                        // anything else picked inside a block gets a confirmation for the whole
                        // block.
                        if (objBase.GetType() == typeof(AttributeReference))
                        {
                            PromptKeywordOptions optDeleteAll = new PromptKeywordOptions("\nAlle Attribute in Text umwandeln, oder nur das gewählte Attribut: ");
                            optDeleteAll.AllowNone = true;
                            optDeleteAll.Keywords.Add("Alle");
                            optDeleteAll.Keywords.Add("Gewähltes");
                            optDeleteAll.Keywords.Default = "Gewähltes";
                            optDeleteAll.AppendKeywordsToMessage = true;

                            Autodesk.AutoCAD.EditorInput.PromptResult resDeleteAll = ToolMain.mInitialize._ed.GetKeywords(optDeleteAll);
                            if ((resDeleteAll.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK || (resDeleteAll.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.None || resDeleteAll.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword))
                                && resDeleteAll.StringResult == "Gewähltes")
                            {
                                sSetup = "";
                                // "Gewähltes" passes the attribute itself. AttributeDelete then
                                // filters by its tag, but across every reference of the same
                                // block.
                                idSelected = idTarget;
                                bWasSelected = true;
                            }
                            else if ((resDeleteAll.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK || (resDeleteAll.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.None || resDeleteAll.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword))
                                && resDeleteAll.StringResult == "Alle")
                            {
                                sSetup = "";
                                // "Alle" passes the owning block reference, so every attribute of
                                // that block is converted.
                                idSelected = ((AttributeReference)objBase).OwnerId;
                                bWasSelected = true;
                            }
                        }
                        else
                        {
                            // The picked object is an entity nested in a block definition.
                            PromptKeywordOptions optDeleteAll = new PromptKeywordOptions("\nEs werden alle Attribute in Text umgewandelt. Möchten Sie dies wirklich tun? ");
                            optDeleteAll.AllowNone = true;
                            optDeleteAll.Keywords.Add("Ja");
                            optDeleteAll.Keywords.Add("Nein");
                            optDeleteAll.Keywords.Default = "Nein";
                            optDeleteAll.AppendKeywordsToMessage = true;

                            Autodesk.AutoCAD.EditorInput.PromptResult resDeleteAll = ToolMain.mInitialize._ed.GetKeywords(optDeleteAll);

                            if ((resDeleteAll.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK || (resDeleteAll.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.None || resDeleteAll.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword))
                                && resDeleteAll.StringResult == "Nein")
                            {
                                // Answering "Nein" leaves the flag false, so the message below is
                                // shown and the pick is repeated.
                                bWasSelected = false;
                            }
                            else if ((resDeleteAll.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK || (resDeleteAll.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.None || resDeleteAll.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword))
                                && resDeleteAll.StringResult == "Ja")
                            {
                                sSetup = "";
                                // The owner of a nested entity is the block table record it lives
                                // in. AttributeDelete has a branch for exactly that type.
                                idSelected = ((Entity)objBase).OwnerId;
                                bWasSelected = true;
                            }
                        }

                        objBase.Close();
                    }
                }

                // Also reached when a keyword prompt above is cancelled, because none of its
                // answers matched and the loop asks again.
                if (!bWasSelected)
                {
                    ToolMain.mInitialize._ed.WriteMessage("\nKeine Blockreferenz oder Attribute gewählt! Bitte erneut versuchen!");
                }
            }

            AttributeDelete(sSetup, idSelected, bDeleteAttributs);
        }

        /// <summary>
        /// Builds a map from block definition id to that block's reference ids, then converts
        /// matching attributes in each reference. All work happens in one transaction that is
        /// committed at the end. An empty _Was with a Null id adds nothing and commits an empty
        /// transaction.
        /// </summary>
        private static void AttributeDelete(string _Was, ObjectId _SelctedObject, bool _DeleteAttributes)
        {
            using (Transaction tr = ToolMain.mInitialize._db.TransactionManager.StartTransaction())
            {
                // Uppercased tag filter. When empty, every attribute matches. When set, only
                // attributes whose tag matches case-insensitively are converted.
                string AttributeTagName = "";
                // Keyed by block table record id. Each path below adds at most one entry per key,
                // which Hashtable.Add requires.
                System.Collections.Hashtable hsBlockReferenzen = new System.Collections.Hashtable();

                if (_Was == "" && _SelctedObject != ObjectId.Null)
                {
                    DBObject objBase = tr.GetObject(_SelctedObject, OpenMode.ForRead);
                    if (objBase.GetType() == typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference))
                    {
                        BlockReference           br  = (BlockReference)objBase;
                        BlockTableRecord         btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                        // Layouts, external references and overlays are skipped, as are blocks
                        // without attribute definitions. The same filter is repeated in every
                        // branch.
                        if (btr.HasAttributeDefinitions && (!btr.IsLayout) && btr.IsFromExternalReference == false && btr.IsFromOverlayReference == false)
                        {
                            // Selecting one block reference converts every direct reference of
                            // that block, not only the picked one.
                            hsBlockReferenzen.Add(br.BlockTableRecord, btr.GetBlockReferenceIds(true, true));
                        }
                        btr.Close();
                    }
                    // Reached when the user confirmed a whole block after picking an entity nested
                    // in its definition.
                    if (objBase.GetType() == typeof(BlockTableRecord))
                    {
                        BlockTableRecord         btr = (BlockTableRecord)objBase;
                        if (btr.HasAttributeDefinitions && (!btr.IsLayout) && btr.IsFromExternalReference == false && btr.IsFromOverlayReference == false)
                        {
                            hsBlockReferenzen.Add(_SelctedObject, btr.GetBlockReferenceIds(true, true));
                        }
                    }
                    else if (objBase.GetType() == typeof(AttributeReference))
                    {
                        // The tag is stored uppercase because both comparisons below also
                        // uppercase the other side.
                        AttributeTagName = ((AttributeReference)objBase).Tag.ToUpper();
                        BlockReference           br  = (BlockReference)tr.GetObject(objBase.OwnerId, OpenMode.ForRead);
                        BlockTableRecord         btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead);

                        if (btr.HasAttributeDefinitions && (!btr.IsLayout) && btr.IsFromExternalReference == false && btr.IsFromOverlayReference == false)
                        {
                            hsBlockReferenzen.Add(br.BlockTableRecord, btr.GetBlockReferenceIds(true, true));
                        }
                        btr.Close();
                        br.Close();
                    }
                    objBase.Close();
                }
                else
                {
                    // Keyword scope: every block definition that passes the filter is checked
                    // against the chosen space.
                    BlockTable               bt  = (BlockTable)tr.GetObject(ToolMain.mInitialize._db.BlockTableId, OpenMode.ForRead);
                    foreach (ObjectId btrId in bt)
                    {
                        BlockTableRecord btr = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead);
                        if (btr.HasAttributeDefinitions && (!btr.IsLayout) && btr.IsFromExternalReference == false && btr.IsFromOverlayReference == false)
                        {
                            // directOnly false, so this list also includes references nested in
                            // other blocks. It is used only for the space test, while the stored
                            // list holds direct references.
                            ObjectIdCollection brRefs = btr.GetBlockReferenceIds(false, true);
                            switch (_Was.ToUpper())
                            {
                                case "ALLE":
                                    hsBlockReferenzen.Add(btrId, btr.GetBlockReferenceIds(true, true));
                                    break;
                                case "MODELLBEREICH":
                                    // A block is kept for Modellbereich only when none of its
                                    // references lies on a paper space layout. A single paper
                                    // space reference excludes the whole block, and the same holds
                                    // the other way round for Papierbereich.
                                    if (!ReferenceToLayout(brRefs, true))
                                        hsBlockReferenzen.Add(btrId, btr.GetBlockReferenceIds(true, true));
                                    break;
                                case "PAPIERBEREICH":
                                    if (!ReferenceToLayout(brRefs, false))
                                        hsBlockReferenzen.Add(btrId, btr.GetBlockReferenceIds(true, true));
                                    break;
                            }
                        }
                        btr.Close();
                    }
                    bt.Close();
                }

                // When attributes are not erased, bNoAttributes starts true and the keep-as-text
                // question is never asked. When erasing, it is asked at the first matching
                // attribute, and the answer holds for all later ones.
                bool bNoAttributes   = false;
                bool bBehalteTextbez = true;

                if (_DeleteAttributes == false)
                    bNoAttributes = true;

                foreach (ObjectId btrId in hsBlockReferenzen.Keys)
                {
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForWrite);

                    foreach (ObjectId id in btr)
                    {
                        if (!id.IsErased)
                        {
                            // forceOpenOnLockedLayer is true so that definitions on locked layers
                            // can be upgraded and erased.
                            DBObject ent = tr.GetObject(id, OpenMode.ForRead, false, true);
                            if (ent.GetType() == typeof(AttributeDefinition))
                            {
                                ent.UpgradeOpen();
                                // Attribute definitions are erased only when _DeleteAttributes is
                                // true and the tag filter matches.
                                if (AttributeTagName == "" || (AttributeTagName != "" && AttributeTagName == ((AttributeDefinition)ent).Tag.ToUpper()))
                                {
                                    if (_DeleteAttributes)
                                        ent.Erase();
                                }
                            }
                            ent.Close();
                        }
                    }
                    btr.Close();

                    foreach (ObjectId brRefId in (ObjectIdCollection)hsBlockReferenzen[btrId])
                    {
                        // true: opened on a locked layer too, where opening for write would stop the conversion.
                        BlockReference br = (BlockReference)tr.GetObject(brRefId, OpenMode.ForWrite, false, true);
                        // The owner is the space or block that holds this reference. New text
                        // entities are appended there so that they appear where the attribute was.
                        ObjectId OwnerId = br.OwnerId;

                        AttributeCollection atts = br.AttributeCollection;

                        foreach (ObjectId idAttr in atts)
                        {
                            // Erased attribute ids are skipped, because opening them without
                            // openErased would fail.
                            if (!idAttr.IsErased)
                            {
                                AttributeReference at = (AttributeReference)tr.GetObject(idAttr, OpenMode.ForWrite, false, true);
                                if (AttributeTagName == "" || (AttributeTagName != "" && AttributeTagName == at.Tag.ToUpper()))
                                {
                                    if (!bNoAttributes)
                                    {
                                        PromptKeywordOptions optBleiben = new PromptKeywordOptions("\nSollen die Attribute in als Text erhalten bleiben?: ");
                                        optBleiben.AllowNone = true;
                                        optBleiben.Keywords.Add("Ja");
                                        optBleiben.Keywords.Add("Nein");
                                        optBleiben.Keywords.Default = "Nein";
                                        optBleiben.AppendKeywordsToMessage = true;

                                        Autodesk.AutoCAD.EditorInput.PromptResult resBleiben = ToolMain.mInitialize._ed.GetKeywords(optBleiben);
                                        // "Nein" drops the text copies and keeps erasing. "Ja"
                                        // keeps both behaviours. Any other outcome leaves the
                                        // flags unchanged, so the question is asked again at the
                                        // next matching attribute.
                                        if ((resBleiben.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK || (resBleiben.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.None || resBleiben.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword))
                                            && resBleiben.StringResult == "Nein")
                                        {
                                            bNoAttributes   = true;
                                            bBehalteTextbez = false;
                                        }
                                        else if ((resBleiben.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK || (resBleiben.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.None || resBleiben.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.Keyword))
                                            && resBleiben.StringResult == "Ja")
                                        {
                                            bNoAttributes   = true;
                                            bBehalteTextbez = true;
                                        }
                                    }

                                    // A text copy is made only while bBehalteTextbez holds and the
                                    // owning space still exists.
                                    if (bBehalteTextbez && !OwnerId.IsErased)
                                    {
                                        DBText txtAttrib = new DBText();
                                        Entity entSource = at;
                                        Entity entTarget = txtAttrib;
                                        // Copies every same-named writable property from the
                                        // attribute to the text, for example TextString, Height,
                                        // Position and Layer.
                                        CopyObjectProperties(ref entSource, ref entTarget);

                                        try
                                        {
                                            // Set again after the bulk copy, so the attribute's
                                            // alignment point is applied regardless of the order
                                            // the reflection copy used. If the setter throws, the
                                            // copied values stay.
                                            txtAttrib.AlignmentPoint = at.AlignmentPoint;
                                        }
                                        catch { }

                                        try
                                        {
                                            // If appending fails, the exception is swallowed, no
                                            // text is added for this attribute, and the loop
                                            // continues.
                                            BlockTableRecord target = (BlockTableRecord)tr.GetObject(OwnerId, OpenMode.ForWrite);
                                            target.AppendEntity(txtAttrib);
                                            tr.AddNewlyCreatedDBObject(txtAttrib, true);
                                            target.Close();
                                        }
                                        catch { }
                                    }
                                    // The reference's attribute is erased only after its text copy
                                    // exists.
                                    if (_DeleteAttributes)
                                        at.Erase();
                                }
                                at.Close();
                            }
                        }
                        br.Close();
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Matches public properties by name, ignoring case, and writes the source value into the
        /// target. Iteration runs over the target's properties, so properties found only on the
        /// source, such as Tag, are ignored. The ref parameters are never reassigned.
        /// </summary>
        private static void CopyObjectProperties(ref Entity _entSource, ref Entity _entTarget)
        {
            var TargetProperties = _entTarget.GetType().GetProperties();
            var SourceProperties = _entSource.GetType().GetProperties();
            foreach (var tp in TargetProperties)
            {
                foreach (var sp in SourceProperties)
                {
                    // The first readable source property with the same name decides. The inner
                    // loop breaks even when the target property is read-only, so at most one write
                    // happens per target property.
                    if (sp.CanRead && sp.Name.ToUpper() == tp.Name.ToUpper())
                    {
                        if (tp.CanWrite)
                        {
                            try
                            {
                                // Setter failures, such as values a DBText rejects, are ignored,
                                // and that property keeps its default.
                                tp.SetValue(_entTarget, sp.GetValue(_entSource, null), null);
                            }
                            catch { }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one reference lies in the "wrong" space. With _ModelSpaceOnly
        /// true, that is a layout other than model space. With false, it is model space itself.
        /// References owned by ordinary blocks count for neither.
        /// </summary>
        private static bool ReferenceToLayout(ObjectIdCollection _brefs, bool _ModelSpaceOnly)
        {
            bool bResult = false;
            // Uses the caller's open transaction, so it only works while AttributeDelete's
            // transaction is active.
            Transaction transaction = ToolMain.mInitialize._db.TransactionManager.TopTransaction;

            foreach (ObjectId objId in _brefs)
            {
                if (!objId.IsErased)
                {
                    BlockReference br = (BlockReference)transaction.GetObject(objId, OpenMode.ForRead, false);
                    if (!br.OwnerId.IsErased)
                    {
                        DBObject owner = transaction.GetObject(br.OwnerId, OpenMode.ForRead, false);
                        BlockTableRecord record = (BlockTableRecord)owner;

                        // Compares names case-insensitively with BlockTableRecord.ModelSpace. For
                        // example, a reference on a paper space layout makes the Modellbereich
                        // test true, which excludes its block.
                        if((_ModelSpaceOnly && record.IsLayout && record.Name.ToUpper() != BlockTableRecord.ModelSpace.ToUpper())
                          || (!_ModelSpaceOnly && record.IsLayout && record.Name.ToUpper() == BlockTableRecord.ModelSpace.ToUpper()))
                        {
                            bResult = true;
                        }
                       owner.Close();
                    }
                    br.Close();
                }
                // Stops after the first hit, because one is enough to decide.
                if (bResult == true)
                    break;
            }

            return bResult;
        }
    }
}
