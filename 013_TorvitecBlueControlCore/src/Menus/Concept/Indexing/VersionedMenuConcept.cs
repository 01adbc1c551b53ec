/*
 * Pairs a menu concept file name with the control versions it supports, turning each version
 * string into a ControlVersion once at construction. Equality and hashing use the file name and
 * the ordered version list, so the same versions in a different order make a different value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.Indexing
{
    public class VersionedMenuConcept
    {
        public string Filename { get; }
        public IEnumerable<ControlVersion> SupportedVersions { get; }

        public VersionedMenuConcept(
            string filename,
            IEnumerable<string> supportedVersions)
        {
            Guard.NotNull(filename, nameof(filename));
            Guard.NotNull(supportedVersions, nameof(supportedVersions));

            Filename = filename;
            // ToList evaluates the projection immediately, so later changes to the caller's
            // sequence are not seen and each Supports call scans a fixed list.
            SupportedVersions = supportedVersions.Select(v => new ControlVersion(v)).ToList();
        }

        /// <summary>
        /// Places the first version ahead of the rest, so ("a", "1.0", "1.1") gives the list 1.0,
        /// 1.1. The chained constructor call runs before the guards in this body.
        /// </summary>
        public VersionedMenuConcept(
            string filename,
            string supportedVersion,
            params string[] otherSupportedVersions)
            : this(filename, new[] {supportedVersion}.Concat(otherSupportedVersions).ToArray())
        {
            Guard.NotNull(supportedVersion, nameof(supportedVersion));
            Guard.NotNull(otherSupportedVersions, nameof(otherSupportedVersions));
        }

        public bool Supports(ControlVersion controlVersion)
        {
            return SupportedVersions.Contains(controlVersion);
        }

        protected bool Equals(VersionedMenuConcept other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // SequenceEqual depends on order, so the list 1.0, 1.1 does not equal 1.1, 1.0.
            return Filename == other.Filename && SupportedVersions.SequenceEqual(other.SupportedVersions);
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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((VersionedMenuConcept) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the versions in order, matching Equals.
                return ((Filename != null ? Filename.GetHashCode() : 0) * 397)
                       ^ (SupportedVersions != null
                           ? SupportedVersions.Aggregate(17, (h, v) => h * 31 + EqualityComparer<ControlVersion>.Default.GetHashCode(v))
                           : 0);
            }
        }
    }
}
