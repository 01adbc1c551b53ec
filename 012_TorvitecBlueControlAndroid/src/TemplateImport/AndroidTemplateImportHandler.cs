/*
 * Handles an Android intent that carries a template. If the intent's MIME type mentions XML, the
 * content behind its data URI is read through the content resolver and decoded as UTF-8. The text
 * is then passed to the template import service, which is resolved from the MvvmCross container.
 */
using System;
using Android.Content;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.Core;
using Torvitec.Core.Linq;
using Torvitec.Core.Threading.Tasks;
using MvvmCross;
using IOStream = System.IO.Stream;

namespace Torvitec.BlueControl.Android.TemplateImport
{
    public class AndroidTemplateImportHandler : ITemplateImportHandler<Intent>
    {
        private readonly ContentResolver _contentResolver;

        public AndroidTemplateImportHandler(
            ContentResolver contentResolver)
        {
            Guard.NotNull(contentResolver, nameof(contentResolver));
            _contentResolver = contentResolver;
        }

        public bool ImportTemplate(
            Intent intent)
        {
            if (intent == null || intent.Type.IsNullOrEmpty()) return false;
            // Types such as "text/xml" or "application/xml" match, while any other type returns
            // false to mark the intent as unhandled.
            if (!intent.Type.Contains("/xml", StringComparison.OrdinalIgnoreCase)) return false;
            try
            {
                IOStream inputStream = _contentResolver.OpenInputStream(intent.Data);
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                inputStream.CopyTo(ms);
                var content = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                var templateImportService = Mvx.IoCProvider.Resolve<ITemplateImportService>();
                // The import is started but not awaited, so returning true means it began, not
                // that it succeeded.
                templateImportService.ImportTemplateAsync(content).InterceptFailures();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Read or resolve errors are written to the console and then rethrown to the
                // caller.
                throw;
            }

            return true;
        }
    }
}
