/*
 * Immutable outcome of a template import that records only whether it succeeded.
 */
namespace Torvitec.BlueControl.Core.Templating.Navigation
{
    public class TemplateImportResult
    {
        public TemplateImportResult(bool success)
        {
            this.Success = success;
        }

        public bool Success { get; }
    }
}
