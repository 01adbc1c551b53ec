/*
 * Channel name whose text is exposed only through ToString.
 */
namespace Torvitec.App.Core.Interfaces
{
    public interface IChannelName
    {
        string ToString();
    }
}
