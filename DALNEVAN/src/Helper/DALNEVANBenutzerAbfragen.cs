/*
 * Asks the user to pick a clothoid type by keyword, offering every enum name except None with the
 * given type as default, and turns the chosen keyword back into the enum value.
 */
using System;

using Autodesk.AutoCAD.EditorInput;
using DALNEVAN.Klothoiden;

namespace DALNEVAN.Helper
{
    public static class DALNEVANBenutzerAbfragen
    {
        /// <summary>
        /// Returns None when the prompt is cancelled or fails. Callers treat None as an abort.
        /// </summary>
        public static KlothoideTyp GetKlothoidenTyp(Editor _ed, string _Message, KlothoideTyp _VorgabeTyp)
        {

            string _vorgabe = Enum.GetName(typeof(KlothoideTyp), _VorgabeTyp);

            KlothoideTyp _KTyp = KlothoideTyp.None;

            string[] _sParams = Enum.GetNames(typeof(KlothoideTyp));



            PromptKeywordOptions kwOpts = new PromptKeywordOptions(_Message);

            // None is not offered as a keyword, so the user cannot pick it and it stays free to
            // mean a cancelled prompt.
            foreach (string _s in _sParams)
                if (_s != "None") kwOpts.Keywords.Add(_s);

            kwOpts.Keywords.Default = _vorgabe;
            kwOpts.AppendKeywordsToMessage = true;

            PromptResult _pr = _ed.GetKeywords(kwOpts);
            if (_pr.Status == PromptStatus.OK)
            {
                // Each keyword is an enum name, so Parse maps the answer straight back to its
                // value.
                _KTyp = (KlothoideTyp)Enum.Parse(typeof(KlothoideTyp), _pr.StringResult);
            }

            return _KTyp;
        }
    }
}
