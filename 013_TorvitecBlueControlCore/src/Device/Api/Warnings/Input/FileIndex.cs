/*
 * Maps a language code and control to the name of a bundled warnings XML file through a fixed
 * dictionary built once when the class is first used. Callers build a FileIdentifier and call
 * TryGetFilename, which reports whether a file exists for that exact pair; ErrorsProvider uses it
 * to choose the file and falls back to another language when the lookup fails. Each doorcontrol
 * language has an entry for unit 560 and one for 545, and both point to the same 560 file, while
 * dockleveller is listed only for German.
 */
using System.Collections.Generic;
using CS = Torvitec.BlueControl.Core.Menus.Concept.Indexing.MenuConceptIndex;

namespace Torvitec.BlueControl.Core.Device.Api.Warnings.Input
{
    public static class FileIndex
    {
        /// <summary>
        /// Builds the Control part of each key by returning CS.ControlFor's result for a type and
        /// unit string, so each key below can be written as such a pair.
        /// </summary>
        static Control _(string type, string unit)
        {
            return CS.ControlFor(type, unit);
        }

        /// <summary>
        /// Keys compare by ordinal language code and Control equality. A duplicate key here makes
        /// the collection initializer's Add throw, which surfaces as a TypeInitializationException
        /// the first time FileIndex is touched, so a new entry must use a pair not yet listed.
        /// Adding a language means adding one line per supported control; without a line, lookups
        /// for that language fail and the caller's fallback runs.
        /// </summary>
        private static readonly Dictionary<FileIdentifier, string> _mapping = new Dictionary<FileIdentifier, string>
        {
            { new FileIdentifier("de", _("dockleveller", "560")), "warnings-dockleveller-560-de.xml" },
            { new FileIdentifier("pl", _("doorcontrol", "560")), "warnings-doorcontrol-560-pl.xml" },
            { new FileIdentifier("pl", _("doorcontrol", "545")), "warnings-doorcontrol-560-pl.xml" },
            { new FileIdentifier("el", _("doorcontrol", "560")), "warnings-doorcontrol-560-el.xml" },
            { new FileIdentifier("el", _("doorcontrol", "545")), "warnings-doorcontrol-560-el.xml" },
            { new FileIdentifier("sv", _("doorcontrol", "560")), "warnings-doorcontrol-560-sv.xml" },
            { new FileIdentifier("sv", _("doorcontrol", "545")), "warnings-doorcontrol-560-sv.xml" },
            { new FileIdentifier("en", _("doorcontrol", "560")), "warnings-doorcontrol-560-en.xml" },
            { new FileIdentifier("en", _("doorcontrol", "545")), "warnings-doorcontrol-560-en.xml" },
            { new FileIdentifier("ru", _("doorcontrol", "560")), "warnings-doorcontrol-560-ru.xml" },
            { new FileIdentifier("ru", _("doorcontrol", "545")), "warnings-doorcontrol-560-ru.xml" },
            { new FileIdentifier("sr", _("doorcontrol", "560")), "warnings-doorcontrol-560-sr.xml" },
            { new FileIdentifier("sr", _("doorcontrol", "545")), "warnings-doorcontrol-560-sr.xml" },
            { new FileIdentifier("fr", _("doorcontrol", "560")), "warnings-doorcontrol-560-fr.xml" },
            { new FileIdentifier("fr", _("doorcontrol", "545")), "warnings-doorcontrol-560-fr.xml" },
            { new FileIdentifier("lv", _("doorcontrol", "560")), "warnings-doorcontrol-560-lv.xml" },
            { new FileIdentifier("lv", _("doorcontrol", "545")), "warnings-doorcontrol-560-lv.xml" },
            { new FileIdentifier("lt", _("doorcontrol", "560")), "warnings-doorcontrol-560-lt.xml" },
            { new FileIdentifier("lt", _("doorcontrol", "545")), "warnings-doorcontrol-560-lt.xml" },
            { new FileIdentifier("tr", _("doorcontrol", "560")), "warnings-doorcontrol-560-tr.xml" },
            { new FileIdentifier("tr", _("doorcontrol", "545")), "warnings-doorcontrol-560-tr.xml" },
            { new FileIdentifier("nl", _("doorcontrol", "560")), "warnings-doorcontrol-560-nl.xml" },
            { new FileIdentifier("nl", _("doorcontrol", "545")), "warnings-doorcontrol-560-nl.xml" },
            { new FileIdentifier("uk", _("doorcontrol", "560")), "warnings-doorcontrol-560-uk.xml" },
            { new FileIdentifier("uk", _("doorcontrol", "545")), "warnings-doorcontrol-560-uk.xml" },
            { new FileIdentifier("cs", _("doorcontrol", "560")), "warnings-doorcontrol-560-cs.xml" },
            { new FileIdentifier("cs", _("doorcontrol", "545")), "warnings-doorcontrol-560-cs.xml" },
            { new FileIdentifier("nb", _("doorcontrol", "560")), "warnings-doorcontrol-560-nb.xml" },
            { new FileIdentifier("nb", _("doorcontrol", "545")), "warnings-doorcontrol-560-nb.xml" },
            { new FileIdentifier("bg", _("doorcontrol", "560")), "warnings-doorcontrol-560-bg.xml" },
            { new FileIdentifier("bg", _("doorcontrol", "545")), "warnings-doorcontrol-560-bg.xml" },
            { new FileIdentifier("es", _("doorcontrol", "560")), "warnings-doorcontrol-560-es.xml" },
            { new FileIdentifier("es", _("doorcontrol", "545")), "warnings-doorcontrol-560-es.xml" },
            { new FileIdentifier("fi", _("doorcontrol", "560")), "warnings-doorcontrol-560-fi.xml" },
            { new FileIdentifier("fi", _("doorcontrol", "545")), "warnings-doorcontrol-560-fi.xml" },
            { new FileIdentifier("da", _("doorcontrol", "560")), "warnings-doorcontrol-560-da.xml" },
            { new FileIdentifier("da", _("doorcontrol", "545")), "warnings-doorcontrol-560-da.xml" },
            { new FileIdentifier("hu", _("doorcontrol", "560")), "warnings-doorcontrol-560-hu.xml" },
            { new FileIdentifier("hu", _("doorcontrol", "545")), "warnings-doorcontrol-560-hu.xml" },
            { new FileIdentifier("ro", _("doorcontrol", "560")), "warnings-doorcontrol-560-ro.xml" },
            { new FileIdentifier("ro", _("doorcontrol", "545")), "warnings-doorcontrol-560-ro.xml" },
            { new FileIdentifier("sk", _("doorcontrol", "560")), "warnings-doorcontrol-560-sk.xml" },
            { new FileIdentifier("sk", _("doorcontrol", "545")), "warnings-doorcontrol-560-sk.xml" },
            { new FileIdentifier("pt", _("doorcontrol", "560")), "warnings-doorcontrol-560-pt.xml" },
            { new FileIdentifier("pt", _("doorcontrol", "545")), "warnings-doorcontrol-560-pt.xml" },
            { new FileIdentifier("hr", _("doorcontrol", "560")), "warnings-doorcontrol-560-hr.xml" },
            { new FileIdentifier("hr", _("doorcontrol", "545")), "warnings-doorcontrol-560-hr.xml" },
            { new FileIdentifier("et", _("doorcontrol", "560")), "warnings-doorcontrol-560-et.xml" },
            { new FileIdentifier("et", _("doorcontrol", "545")), "warnings-doorcontrol-560-et.xml" },
            { new FileIdentifier("sl", _("doorcontrol", "560")), "warnings-doorcontrol-560-sl.xml" },
            { new FileIdentifier("sl", _("doorcontrol", "545")), "warnings-doorcontrol-560-sl.xml" },
            { new FileIdentifier("de", _("doorcontrol", "560")), "warnings-doorcontrol-560-de.xml" },
            { new FileIdentifier("de", _("doorcontrol", "545")), "warnings-doorcontrol-560-de.xml" },
            { new FileIdentifier("it", _("doorcontrol", "560")), "warnings-doorcontrol-560-it.xml" },
            { new FileIdentifier("it", _("doorcontrol", "545")), "warnings-doorcontrol-560-it.xml" },
        };

        /// <summary>
        /// Returns true and the file name only for an exact key match; otherwise returns false with
        /// filename null. For example, ("en", doorcontrol 545) yields
        /// warnings-doorcontrol-560-en.xml, while ("en", dockleveller 560) finds nothing, as does
        /// ("EN", doorcontrol 560) because the language comparison is case-sensitive. The file name
        /// is not checked against the bundled assets here.
        /// </summary>
        public static bool TryGetFilename(FileIdentifier identifier, out string filename)
        {
            return _mapping.TryGetValue(identifier, out filename);
        }
    }
}
