using System;

using Autodesk.AutoCAD.EditorInput;

namespace DALNEVAN.Helper
{
    public static class DALNEVANBenutzerAbfragen
    {
        /// <summary>
        /// Returns None when the prompt is cancelled or fails. Callers treat None as an abort.
        /// </summary>
        public static global::DALNEVAN.Klothoiden.KlothoideTyp GetKlothoidenTyp(Editor _ed, string _Message, global::DALNEVAN.Klothoiden.KlothoideTyp _VorgabeTyp)
        {

            string _vorgabe = Enum.GetName(typeof(global::DALNEVAN.Klothoiden.KlothoideTyp), _VorgabeTyp);

            global::DALNEVAN.Klothoiden.KlothoideTyp _KTyp = global::DALNEVAN.Klothoiden.KlothoideTyp.None;

            string[] _sParams = Enum.GetNames(typeof(global::DALNEVAN.Klothoiden.KlothoideTyp));



            PromptKeywordOptions kwOpts = new PromptKeywordOptions(_Message);

            foreach (string _s in _sParams)
                if (_s != "None") kwOpts.Keywords.Add(_s);

            kwOpts.Keywords.Default = _vorgabe;
            kwOpts.AppendKeywordsToMessage = true;

            PromptResult _pr = _ed.GetKeywords(kwOpts);
            if (_pr.Status == PromptStatus.OK)
            {
                _KTyp = (global::DALNEVAN.Klothoiden.KlothoideTyp)Enum.Parse(typeof(global::DALNEVAN.Klothoiden.KlothoideTyp), _pr.StringResult);
            }

            return _KTyp;
        }
    }
}
