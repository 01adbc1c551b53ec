/*
 * Names the HTTP status codes that represent this API's timeout, locked and already-reported
 * outcomes.
 */
using System.Net;

namespace Torvitec.BleApp.Core
{
    public static class ApiHttpStatusCode
    {
        /// <summary>
        /// A timeout is signalled with status 423.
        /// </summary>
        public const HttpStatusCode Timedout = HttpStatusCode.Locked;
        /// <summary>
        /// A locked state is signalled with status 204.
        /// </summary>
        public const HttpStatusCode Locked = HttpStatusCode.NoContent;
        public const HttpStatusCode AlreadyReported = HttpStatusCode.AlreadyReported;

    }
}
