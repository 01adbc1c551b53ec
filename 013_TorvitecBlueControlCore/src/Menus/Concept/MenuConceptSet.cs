/*
 * Holds the menu concepts parsed from one source, keyed by engine and stamped with one shared
 * version and revision.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept
{
    using Device;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class MenuConceptSet
    {
        public uint Version { get; }
        public uint Revision { get; }

        public Dictionary<Engine, MenuConcept> MenuConcepts { get; private set; }

        public MenuConceptSet() : this(0, 0) { }

        public MenuConceptSet(uint version, uint revision, IEnumerable<MenuConcept> menuConcepts = null)
        {
            Version = version;
            Revision = revision;

            // A null sequence gives an empty map. Otherwise each concept passed in is changed in
            // place to carry this set's Version and Revision, and two concepts with the same
            // Engine make ToDictionary throw ArgumentException.
            MenuConcepts = menuConcepts == null
                ? new Dictionary<Engine, MenuConcept>()
                : new Dictionary<Engine, MenuConcept>(menuConcepts.ToDictionary(dc =>
                {
                    dc.Version = Version;
                    dc.Revision = Revision;

                    return dc.Engine;
                }));
        }
    }
}
