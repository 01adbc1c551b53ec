/*
 * Imports an XML template from a string or a stream, reporting success, failure or a cancelled
 * login as a TemplateImportStatus.
 */
using System.IO;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Templating
{
    public enum TemplateImportStatus
    {
        LoginCancelled,
        Failure,
        Success
    }

    public interface ITemplateImportService
    {
        Task<TemplateImportStatus> ImportTemplateAsync(string xmlTemplate);
        Task<TemplateImportStatus> ImportTemplateAsync(Stream xmlTemplate);
    }
}
