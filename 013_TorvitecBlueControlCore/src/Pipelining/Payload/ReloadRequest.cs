/*
 * Control request to reload either all menus or a given set of menu indices, depending on which
 * constructor is used.
 */
using System;
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.Pipelining.Payload
{
    public class ReloadRequest : IControlRequest, IComparable, IEquatable<ReloadRequest>, IComparable<ReloadRequest>
    {
        public ReloadRequest()
        {
            // With no set given, MenusToReload stays null.
            ReloadKind = ReloadKind.All;
        }

        public ReloadRequest(ISet<MenuIndex> menusToReload)
        {
            ReloadKind = ReloadKind.Specific;
            MenusToReload = menusToReload;
        }

        public ReloadKind ReloadKind { get; }

        public ISet<MenuIndex> MenusToReload { get; }

        public override bool Equals(object obj)
        {
            return (obj is ReloadRequest other) &&
                   Equals(other);
        }

        public bool Equals(ReloadRequest other)
        {
            if (other == null)
            {
                return false;
            }

            // object.Equals treats two null sets as equal and otherwise calls the set's own
            // Equals, so two separate sets holding the same indices are equal only if that set
            // type compares by contents.
            return ReloadKind.Equals(other.ReloadKind) &&
                   object.Equals(MenusToReload, other.MenusToReload);
        }

        public override int GetHashCode()
        {
            // Hashes ReloadKind alone, which stays consistent with Equals because equal requests
            // always share a kind.
            return ReloadKind.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            var other = obj as ReloadRequest;
            if (other == null)
            {
                return 0;
            }

            return CompareTo(other);
        }

        public int CompareTo(ReloadRequest other)
        {
            // Orders by ReloadKind alone; the sets of menus play no part in the ordering.
            return ReloadKind.CompareTo(other.ReloadKind);
        }

        public override string ToString()
        {
            return string.Format("{0} [{1}]",
                nameof(ReloadRequest), ReloadKind);
        }
    }
}
