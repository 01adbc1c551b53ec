using Torvitec.Core;

namespace Torvitec.App.Core.Services.Permissions
{
    /// <summary>
    /// The key of the text shown before the rationales of a permission set.
    /// </summary>
    public class Introduction
    {
        public Introduction(string rationaleIntroduction)
        {
            Guard.NotNull(rationaleIntroduction, nameof(rationaleIntroduction));

            RationaleIntroduction = rationaleIntroduction;
        }

        public string RationaleIntroduction { get; }
    }
}
