namespace SAL.BiSecur2Communication.JSON
{
    /// <summary>
    /// Produces dynamic JSON containers with just one parameter. It's a generic class, so you can set
    /// every type you want for your parameter.
    /// @version 1.0
    /// </summary>
    /// <typeparam name="ParameterType">Can be every type you want.</typeparam>
    public class Container<ParameterType> : SuperContainer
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
        /// The parameter attribute is always the third attribute of every JSON container (Object).
        /// Examples:
        /// Command: 'Parameter': '010F' Additional with a property renaming criteria: 'Instruction': '010F'
        /// State: 'Parameter': '3'
        /// </summary>
        public ParameterType Parameter { get; private set; }

        /// <summary>
        /// Constructs a JSON container with two attributes. The first attribute is the request,
        /// the second attribute the action.
        /// </summary>
        /// <param name="request">The request for the device</param>
        /// <param name="action">The action for the device</param>
        public Container(string request, string action)
        {
            // The two-argument form leaves Parameter at its default and sets no contract resolver,
            // so only Request and Action carry values.
            Request = request;
            Action = action;
        }

        /// <summary>
        /// Construcst a JSON container with three attributes. The first attribute is the request,
        /// the second attribute the action and the last is the parameter (e.g. data or value)
        /// </summary>
        /// <param name="request">The request for the device</param>
        /// <param name="action">The action for the device</param>
        /// <param name="parameter">The parameter value</param>
        /// <param name="parameterName">The parameter name</param>
        public Container(string request, string action, ParameterType parameter, string parameterName)
        {
            // Request, Action and Parameter are set before the resolver so the container is
            // complete when the resolver is attached.
            Request = request;
            Action = action;
            Parameter = parameter;
            // The resolver is built from parameterName, so Parameter is written under that name;
            // Impuls passes "Channel" to emit 'Channel': 3 rather than 'Parameter': 3.
            ContractResovler = new PropertyRenameSerializerContractResovler(parameterName);
        }
    }
}
