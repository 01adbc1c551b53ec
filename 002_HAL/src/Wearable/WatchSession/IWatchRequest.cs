/*
 * A watch request with a type, an editable data dictionary and a read-only complete dictionary.
 */
using System;
using System.Collections.Generic;

namespace HAL.Wearable.WatchSession
{
    public interface IWatchRequest
    {
        WatchRequestType Type { get; }

        Dictionary<string, object> Data { get; set; }

        Dictionary<string, object> CompleteDictionary { get; }

    }
}
