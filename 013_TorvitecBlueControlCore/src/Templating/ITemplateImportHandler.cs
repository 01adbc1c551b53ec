/*
 * Imports one instance of the input type and returns a bool result.
 */
namespace Torvitec.BlueControl.Core.Templating
{
    public interface ITemplateImportHandler<TIn>
    {
        bool ImportTemplate(TIn importedInstance);
    }
}
