/*
 * Asset categories, plus All, which is the default for looking up the path of a file.
 */
namespace Torvitec.BlueControl.Core.IO.Assets
{
    public enum AssetType
    {
        MenuConcept,
        Warnings,
        Localization,
        Po,
        All,
    }
}
