using System;

namespace SAL.BiSecur2Communication.JSON
{
    /// <summary>
    /// Produces dynamic JSON containers with four parameters. It's a generic class, so you can set
    /// every type you want for your parameters.
    /// @version 1.0
    /// </summary>
    /// <typeparam name="ParameterType1">Can be every type you want.</typeparam>
    /// <typeparam name="ParameterType2">Can be every type you want.</typeparam>
    /// <typeparam name="ParameterType3">Can be every type you want.</typeparam>
    /// <typeparam name="ParameterType4">Can be every type you want.</typeparam>
    public class Container<ParameterType1, ParameterType2, ParameterType3, ParameterType4> : SuperContainer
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
            // Remote, Automatic, MemberNumber and Instruction stay at their type defaults, so a
            // bool parameter reads false and an int reads 0.
            Request = request;
            Action = action;
        }

        /// <summary>
        /// The parameter attribute is always the third attribute of every JSON container (Object).
        /// It is serialized as 'Remote'.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Remote")]
        public ParameterType1 Remote { get; private set; }

        /// <summary>
        /// The parameter attribute is always the fourth attribute of every JSON container (Object).
        /// It is serialized as 'Automatic'.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Automatic")]
        public ParameterType2 Automatic { get; private set; }

        /// <summary>
        /// The parameter attribute is always the fifth attribute of every JSON container (Object).
        /// It is serialized as 'MemberNumber'.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("MemberNumber")]
        public ParameterType3 MemberNumber { get; private set; }

        /// <summary>
        /// The parameter attribute is always the sixth attribute of every JSON container (Object).
        /// It is serialized as 'Instruction'.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Instruction")]
        public ParameterType4 Instruction { get; private set; }

        /// <summary>
        /// Constructs a JSON container with six attributes. The first attribute is the request,
        /// the second attribute the action and the last four are the parameter(s) (e.g. remote, automatic, number or instruction)
        /// </summary>
        /// <param name="request">The request for the device</param>
        /// <param name="action">The action for the device</param>
        /// <param name="remote">Sets whether the CONTROL_LIST is visible (remote = true) or not (remote = false).</param>
        /// <param name="automatic">Sets whether the ID (e.g. hor) is visible (automatic = true) or not (automatic = false)</param>
        /// <param name="memberNumber">The member number for BS2.</param>
        /// <param name="instruction">One or more data bytes as HEX-String in HCP-Format</param>
        public Container(string request, string action, ParameterType1 remote, ParameterType2 automatic, ParameterType3 memberNumber, ParameterType4 instruction)
        {
            // The JsonProperty attributes set the field names directly; the order of the arguments
            // here must match the order of the type parameters.
            Request = request;
            Action = action;
            Remote = remote;
            Automatic = automatic;
            MemberNumber = memberNumber;
            Instruction = instruction;
        }
    }
}
