using System;

namespace SAL.BiSecur2Communication.JSON
{
    /// <summary>
    /// Produces JSON containers without any parameter, just with the request and the action.
    /// 
    /// @version 1.0
    /// </summary>
    public class Container : SuperContainer
    {
        /// <summary>
        /// The request of the JSON. This is the first attribute of every JSON.
        /// Example:
        /// Response: 'Request': 'Command'
        /// State: 'Request': 'State'
        /// </summary>
        public string Request { get; private set; }

        /// <summary>
        /// The action of a JSON is the second attribute of every JSON. The action identifies
        /// the command or the state.
        /// Example:
        /// Command: 'Action': 'CHANGE_MODE'
        /// State: 'Action': 'MULTIPLE_IMPULSES_BS2'
        /// </summary>
        public string Action { get; private set; }

        /// <summary>
        /// Constructs a JSON container with two attributes. The first attribute is the request,
        /// the second attribute the action.
        /// </summary>
        /// <param name="request">The request for the device</param>
        /// <param name="action">The action for the device</param>
        public Container(string request, string action)
        {
            // Request and Action are the only members, so this container carries no payload; it is
            // used for commands such as CHANGE_MODE or DELETE_ALL_SENDER.
            Request = request;
            Action = action;
        }
    }
}
