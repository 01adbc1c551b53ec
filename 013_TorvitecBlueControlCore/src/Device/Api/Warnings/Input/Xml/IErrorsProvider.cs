/*
 * Asynchronously supplies the main errors listed for a given control.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Device.Api.Warnings.Input.Xml
{
    public interface IErrorsProvider
    {
        Task<IEnumerable<MainError>> ErrorsFor(Control control);
    }
}
