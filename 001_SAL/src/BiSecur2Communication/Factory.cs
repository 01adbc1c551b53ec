using SAL.BiSecur2Communication.JSON;
using System.Reflection;
using System.Collections.Generic;
using SAL.BiSecur2Communication;

namespace SAL.BiSecur2Communication
{
    /// <summary>
    /// This class defines how the JSON need to be manufactured. The produced JSON contain command for the connected device. 
    /// One port supports one device. The types of available commands are outlined in the class BiSecur2Action.
    /// The JSON commands strictly follow the BiSecur2 Serial JSON API (BiSecur2_Serial_JSON_API_v1.25.pdf).
    /// So this command factory just provides the necessary json string, which can be send just with a call of the SendCommands-method.
    /// </summary>
    internal class Factory
    {        
        /// <summary>
        /// Identifies a method with a specific attribute type.
        /// </summary>
        /// <param name="type">Your attribute type.</param>
        /// <returns>The found method info(s).</returns>
        internal static MethodInfo[] BindMethods(System.Type type)
        {
            // Only public instance methods declared on Factory are collected, so the static
            // BindMethods itself and inherited object methods are left out.
            MethodInfo[] methods = typeof(Factory).GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            // A null type means no filter, and every command method is returned.
            if (type == null)
            {
                return methods;
            }

            List<MethodInfo> selectedMethods = new List<MethodInfo>();

            foreach (MethodInfo method in methods)
            {
                // Methods without the given attribute are dropped; of the shown methods only
                // WerksResetInitial and WerksResetNormal carry BiSecurSender.
                if (method.GetCustomAttribute(type) != null)
                {
                    selectedMethods.Add(method);
                }
            }

            // The result may be empty when no method has the attribute.
            return selectedMethods.ToArray();
        }

        /// <summary>
        /// <see cref="BiSecur2Action.CHANGE_MODE"></see> 
        /// </summary>
        /// <returns>A Json request</returns>
        public Container Moduswechsel()
        {
            // The action name comes from the enum's ToString, so renaming an enum member changes
            // the string sent to the adapter.
            return new Container("Command", BiSecur2Action.CHANGE_MODE.ToString());             
        }

        /// <summary>
        /// <see cref="BiSecur2Action.GET_MODE"></see> 
        /// </summary>
        /// <returns>A Json request</returns>
        public Container Modusanfrage()
        {
            return new Container("Command", BiSecur2Action.GET_MODE.ToString());
        }

        /// <summary>
        /// <see cref="BiSecur2Action.IMPULSE"></see>
        /// </summary>
        /// <param name="Channel">The channel to trigger</param>
        /// <returns>A Json request</returns>
        public Container<int> Impuls(int Channel)
        {
            // The action here is the literal "IMPULS", not BiSecur2Action.IMPULSE.ToString(),
            // which would be "IMPULSE"; Channel is emitted under the name "Channel".
            return new Container<int>("Command", "IMPULS",Channel,"Channel");
        }

        public Container StatusAbfrageInitiieren()
        {
            // This is the only builder shown with Request "State" and no parameter.
            return new Container("State", "CHANNEL");
        }

        public Container<int> VererbungAktivieren(int Channel)
        {
            // The channel is serialized under the name "Channel", as in Impuls.
            return new Container<int>("Command", BiSecur2Action.ACTIVATE_INHERITANCE.ToString(),Channel,"Channel");
        }

        public Container VererbungDeaktivieren()
        {
            return new Container("Command", BiSecur2Action.DEACTIVATE_INHERITANCE.ToString());
        }

        public Container EinlernenAktivieren()
        {
            return new Container("Command", BiSecur2Action.ACTIVATE_TEACHING.ToString());
        }

        public Container EinlernenDeaktivieren()
        {
            return new Container("Command", BiSecur2Action.DEACTIVATE_TEACHING.ToString());
        }

        public Container AlleSenderLoeschen()
        {
            return new Container("Command", BiSecur2Action.DELETE_ALL_SENDER.ToString());
        }

        public Container<int> EinlernenErfolgreich(int Channel)
        {
            // This one uses Request "State" and not "Command", though it is built by the same
            // factory.
            return new Container<int>("State", BiSecur2Action.TEACHING_SUCCEEDED.ToString(),Channel,"Channel");
        }

        /// <summary>
        /// The attribute text is the description that BindMethods filtering exposes alongside the
        /// method.
        /// </summary>
        [BiSecurSender("Werksreset Initial")]
        public Container WerksResetInitial()
        {
            return new Container("Command", BiSecur2Action.FACTORY_RESET_INITIAL.ToString());
        }

        [BiSecurSender("Werksreset Normal")]
        public Container WerksResetNormal()
        {
            return new Container("Command", BiSecur2Action.FACTORY_RESET_NORMAL.ToString());
        }

        /// <summary>
        /// instructionHexData and hexData are passed through as they are; no hex format check is
        /// made here.
        /// </summary>
        public Container<string,int,string> BS2DatenSenden(string instructionHexData, int memberNumber, string hexData)
        {
            return new Container<string, int, string>("Command", BiSecur2Action.SEND_DATA.ToString(), instructionHexData, memberNumber,hexData);
        }

        public Container<string, int, string> BS2DatenAbfragen(string instructionHexData, int memberNumber, string hexData)
        {
            return new Container<string, int, string>("Command", BiSecur2Action.GET_DATA.ToString(), instructionHexData, memberNumber, hexData);
        }

        public Container<bool, bool, int, string> BS2BefehlSenden(bool remote,bool automatic, int memberNumber, string instructionData)
        {
            // The action is the literal "SEND_INSTRUCTION"; the enum member INSTRUCTION would
            // serialize as "INSTRUCTION".
            return new Container<bool, bool, int, string>("Command", "SEND_INSTRUCTION", remote, automatic, memberNumber, instructionData);
        }
    }
}
