/*
 * Opens a stream for a file given only its name.
 */
using System.IO;

namespace Torvitec.BlueControl.Core.IO.Assets
{
    public interface IStreamLoaderService
    {
        Stream GetStreamForFilename(string filename);
    }
}
