using SAL.BiSecur2Communication.JSON;
using System;

namespace SAL.BiSecur2Communication.JSON
{
    /// <summary>
    /// Produces dynamic JSON containers with three parameters. It's a generic class, so you can set
    /// every type you want for your parameters.
    /// @version 1.0
    /// </summary>
    /// <typeparam name="ParameterType1">Can be every type you want.</typeparam>
    /// <typeparam name="ParameterType2">Can be every type you want.</typeparam>
    /// <typeparam name="ParameterType3">Can be every type you want.</typeparam>
    public class Container<ParameterType1, ParameterType2, ParameterType3> : SuperContainer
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
        [Newtonsoft.Json.JsonProperty("Instruction")]
        public ParameterType1 Instruction { get; private set; }

        /// <summary>
        /// The parameter attribute is always the fourth attribute of every JSON container (Object).
        /// Examples:
        /// Command: 'Parameter': '10' Additional with a property renaming criteria: 'MemberNumber': '10'
        /// State: 'Parameter': '6'
        /// </summary>
        [Newtonsoft.Json.JsonProperty("MemberNumber")]
        public ParameterType2 MemberNumber { get; private set; }

        /// <summary>
        /// The parameter attribute is always the fiveth attribute of every JSON container (Object).
        /// Examples:
        /// Command: 'Parameter': '5B10090200080100040050000AB5' Additional with a property renaming criteria: 'Data': '5B10090200080100040050000AB5'
        /// State: 'Parameter': '8'
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Data")]
        public ParameterType3 Data { get; private set; }

        /// <summary>
        /// Constructs a JSON container with two attributes. The first attribute is the request,
        /// the second attribute the action.
        /// </summary>
        /// <param name="request">The request for the device</param>
        /// <param name="action">The action for the device</param>
        public Container(string request, string action)
        {
            // Instruction, MemberNumber and Data keep their type defaults here, for example null
            // for string and 0 for int.
            Request = request;
            Action = action;
        }

        /// <summary>
        /// Constructs a JSON container with five attributes. The first attribute is the request,
        /// the second attribute the action and the last three are the parameter(s) (e.g. data, instruction or number)
        /// </summary>
        /// <param name="request">The request for the device</param>
        /// <param name="action">The action for the device</param>
        /// <param name="instruction">The instruction for BS2</param>
        /// <param name="memberNumber">The member number for BS2.</param>
        /// <param name="data">One or more data bytes as HEX-String in HCP-Format</param>
        public Container(string request, string action, ParameterType1 instruction, ParameterType2 memberNumber, ParameterType3 data)
        {
            // The JsonProperty attributes fix the names Instruction, MemberNumber and Data, so
            // unlike the one-parameter container no resolver is needed.
            Request = request;
            Action = action;
            Instruction = instruction;
            MemberNumber = memberNumber;
            Data = data;
        }
    }
}
