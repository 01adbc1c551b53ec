using System.Collections.Generic;
using Torvitec.Core;

namespace Torvitec.App.Core.Services.Permissions
{
    /// <summary>
    /// The permissions one feature needs, with the key of the text that introduces their
    /// rationales.
    /// </summary>
    public class PermissionSetItem
    {
        public PermissionSetItem(string introduction, IEnumerable<RequiresPermission> requiresPermission)
        {
            Guard.NotNull(requiresPermission, nameof(requiresPermission));

            Introduction = new Introduction(introduction);
            RequiresPermission = requiresPermission;
        }

        public Introduction Introduction { get; }

        public IEnumerable<RequiresPermission> RequiresPermission { get; }

        public override string ToString() => Introduction.RationaleIntroduction;
    }
}
