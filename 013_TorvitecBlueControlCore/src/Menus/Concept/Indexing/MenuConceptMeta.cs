/*
 * Describes one indexed menu concept: its control, engine and concept version, plus the
 * VersionedMenuConcept that holds the file name and supported control versions. It compares in two
 * ways. Against another MenuConceptMeta it checks all four parts; against a MenuConcept it checks
 * only engine, control and version, and this is the comparison cache lookups use. The constructor
 * rejects a null control, engine or versioned concept.
 */
using System;
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using Torvitec.BlueControl.Core.Device;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.Indexing
{
    public class MenuConceptMeta : IEquatable<MenuConceptMeta>, IEquatable<MenuConcept>
    {
        private readonly VersionedMenuConcept _versionedMenuConcept;

        public MenuConceptMeta(
            Control control,
            Engine engine,
            uint menuConceptVersion,
            VersionedMenuConcept versionedMenuConcept)
        {
            Guard.NotNull(control, nameof(control));
            Guard.NotNull(engine, nameof(engine));
            Guard.NotNull(versionedMenuConcept, nameof(versionedMenuConcept));

            _versionedMenuConcept = versionedMenuConcept;
            Control = control;
            Engine = engine;
            MenuConceptVersion = menuConceptVersion;
        }

        public Engine Engine { get; }
        public Control Control { get; }
        public uint MenuConceptVersion { get; }
        public string Filename => _versionedMenuConcept.Filename;
        public IEnumerable<ControlVersion> SupportedVersions => _versionedMenuConcept.SupportedVersions;

        public bool Supports(ControlVersion controlVersion)
        {
            return _versionedMenuConcept.Supports(controlVersion);
        }

        public override string ToString()
        {
            return $"{Control} with engine {Engine} in version {MenuConceptVersion} stored in {Filename}";
        }

        public bool Equals(MenuConceptMeta other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static object.Equals handles nulls and then calls VersionedMenuConcept's
            // override, so both the file name and the order of versions count.
            return Equals(_versionedMenuConcept, other._versionedMenuConcept)
                   && Engine.Equals(other.Engine)
                   && Control.Equals(other.Control)
                   && MenuConceptVersion == other.MenuConceptVersion;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so an instance of a derived type never equals
            // a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((MenuConceptMeta) obj);
        }

        public bool Equals(MenuConcept other)
        {
            if (other is null)
            {
                return false;
            }

            // File name and supported versions are ignored here, so two metadata objects that
            // differ only in file can both match the same MenuConcept.
            return Engine.Equals(other.Engine)
                   && Control.Equals(other.Control)
                   && MenuConceptVersion == other.Version;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = _versionedMenuConcept != null ? _versionedMenuConcept.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ Engine.GetHashCode();
                hashCode = (hashCode * 397) ^ Control.GetHashCode();
                // The uint is cast in an unchecked context, so values above int.MaxValue wrap; for
                // example, 4294967295 becomes -1. The multiplications by 397 wrap on overflow as
                // well.
                hashCode = (hashCode * 397) ^ (int) MenuConceptVersion;
                return hashCode;
            }
        }
    }
}
