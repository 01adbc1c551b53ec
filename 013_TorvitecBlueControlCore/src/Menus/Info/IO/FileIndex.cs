/*
 * Maps a language and device control pair to the name of the XML file holding that language's menu
 * infos. The table is built once, when the class is first used, and TryGetFilename only looks it
 * up. For pairs it lacks, the lookup gives false and a null name. Both doorcontrol units 560 and
 * 545 point to the same 560 file for each of the 27 languages, while dockleveller 560 has only a
 * German file.
 */
using System.Collections.Generic;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;

namespace Torvitec.BlueControl.Core.Menus.Info.IO
{
    /// <summary>
    /// Static and stateless apart from the read-only table, so it needs no instance and no setup
    /// call before TryGetFilename.
    /// </summary>
    public static class FileIndex
    {
        /// <summary>
        /// A lookup matches only if FileIdentifier's equality treats a freshly built identifier as
        /// equal to one of the keys, since the caller's object is never the same instance as those
        /// stored here. Language codes here are lowercase two-letter strings, so a caller must pass
        /// codes in the same form unless FileIdentifier's comparison ignores case.
        /// </summary>
        public static bool TryGetFilename(FileIdentifier identifier, out string filename)
        {
            return Mapping.TryGetValue(identifier, out filename);
        }

        /// <summary>
        /// Resolves a control through MenuConceptIndex while the table is built, so
        /// MenuConceptIndex must be able to answer when FileIndex is first touched; any exception
        /// here surfaces as a TypeInitializationException and leaves the class unusable.
        /// </summary>
        private static Control ControlFor(string type, string unit)
        {
            return MenuConceptIndex.ControlFor(type, unit);
        }

        /// <summary>
        /// The collection initializer calls Add for each entry, so two entries with equal keys
        /// would make type initialization throw. This means ControlFor's results for units 560 and
        /// 545 must not make their FileIdentifier keys equal. To support a language on both
        /// doorcontrol units, add one entry per unit, both naming the 560 file as the existing
        /// languages do.
        /// </summary>
        private static readonly Dictionary<FileIdentifier, string> Mapping = new Dictionary<FileIdentifier, string>
        {
            { new FileIdentifier("nl", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-nl.xml" },
            { new FileIdentifier("nl", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-nl.xml" },
            { new FileIdentifier("lt", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-lt.xml" },
            { new FileIdentifier("lt", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-lt.xml" },
            { new FileIdentifier("tr", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-tr.xml" },
            { new FileIdentifier("tr", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-tr.xml" },
            { new FileIdentifier("lv", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-lv.xml" },
            { new FileIdentifier("lv", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-lv.xml" },
            { new FileIdentifier("fr", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-fr.xml" },
            { new FileIdentifier("fr", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-fr.xml" },
            { new FileIdentifier("sr", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-sr.xml" },
            { new FileIdentifier("sr", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-sr.xml" },
            { new FileIdentifier("ru", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-ru.xml" },
            { new FileIdentifier("ru", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-ru.xml" },
            { new FileIdentifier("en", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-en.xml" },
            { new FileIdentifier("en", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-en.xml" },
            { new FileIdentifier("el", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-el.xml" },
            { new FileIdentifier("el", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-el.xml" },
            { new FileIdentifier("sv", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-sv.xml" },
            { new FileIdentifier("sv", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-sv.xml" },
            { new FileIdentifier("pl", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-pl.xml" },
            { new FileIdentifier("pl", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-pl.xml" },
            { new FileIdentifier("it", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-it.xml" },
            { new FileIdentifier("it", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-it.xml" },
            { new FileIdentifier("sl", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-sl.xml" },
            { new FileIdentifier("sl", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-sl.xml" },
            { new FileIdentifier("de", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-de.xml" },
            { new FileIdentifier("de", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-de.xml" },
            { new FileIdentifier("et", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-et.xml" },
            { new FileIdentifier("et", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-et.xml" },
            { new FileIdentifier("pt", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-pt.xml" },
            { new FileIdentifier("pt", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-pt.xml" },
            { new FileIdentifier("hr", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-hr.xml" },
            { new FileIdentifier("hr", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-hr.xml" },
            { new FileIdentifier("ro", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-ro.xml" },
            { new FileIdentifier("ro", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-ro.xml" },
            { new FileIdentifier("sk", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-sk.xml" },
            { new FileIdentifier("sk", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-sk.xml" },
            { new FileIdentifier("da", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-da.xml" },
            { new FileIdentifier("da", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-da.xml" },
            { new FileIdentifier("fi", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-fi.xml" },
            { new FileIdentifier("fi", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-fi.xml" },
            { new FileIdentifier("hu", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-hu.xml" },
            { new FileIdentifier("hu", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-hu.xml" },
            { new FileIdentifier("es", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-es.xml" },
            { new FileIdentifier("es", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-es.xml" },
            { new FileIdentifier("bg", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-bg.xml" },
            { new FileIdentifier("bg", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-bg.xml" },
            { new FileIdentifier("nb", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-nb.xml" },
            { new FileIdentifier("nb", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-nb.xml" },
            { new FileIdentifier("cs", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-cs.xml" },
            { new FileIdentifier("cs", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-cs.xml" },
            { new FileIdentifier("uk", ControlFor("doorcontrol", "560")), "menuinfos-doorcontrol-560-uk.xml" },
            { new FileIdentifier("uk", ControlFor("doorcontrol", "545")), "menuinfos-doorcontrol-560-uk.xml" },
            { new FileIdentifier("de", ControlFor("dockleveller", "560")), "menuinfos-dockleveller-560-de.xml" }
        };
    }
}
