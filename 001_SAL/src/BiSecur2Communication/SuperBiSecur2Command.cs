using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using SAL.BiSecur2Communication.JSON;
using UTIL.StateReportHandling;

namespace SAL.BiSecur2Communication
{
    /// <summary>
    /// 
    /// Representation of a BiSecur2 Command.
    /// 
    /// [Constructors|Factory-Methods] have to set explicitly the action with which they are related.
    /// Otherwise BiSecur2Command.BiSecur2Action will be the default value of the enum.
    /// 
    /// </summary>
    public abstract class SuperBiSecur2Command
    {
        /// <summary>
        /// Action represented by this command.
        /// </summary>
        private BiSecur2Action _biSecur2Action;

        /// <summary>
        /// Should be just overwritten once and left readonly otherwise.
        /// </summary>
        virtual public string CommandName { get; internal set; }

        /// <summary>
        /// Creates a command without an explicit action.
        /// </summary>
        public SuperBiSecur2Command() { }

        /// <summary>
        /// 
        /// Similar to a factory-method.
        /// 
        /// </summary>
        /// <param name="biSecur2Action">represented biSecur2Action</param>
        public SuperBiSecur2Command(BiSecur2Action biSecur2Action)
        {
            // This is the only place the action is assigned. Commands built with the parameterless
            // constructor keep the enum's default value.
            _biSecur2Action = biSecur2Action;
        }

        /// <summary>
        /// Accessor to _biSecur2Action
        /// </summary>
        public BiSecur2Action BiSecur2Action
        {
            // Reads the action set by the constructor. A command built without one reports the
            // enum's default member.
            get
            {
                // Read-only from outside. The action can only be chosen at construction.
                return _biSecur2Action;
            }
        }

        /// <summary>
        /// 
        /// Static Helper method to work with the available biSecur2Commands.
        /// 
        /// Returns all commands marked with the given attribute type.
        /// 
        /// </summary>
        /// <param name="type">
        /// Attribute type to filter by, or null to receive all commands.
        /// </param>
        /// <returns></returns>
        public static System.Reflection.MethodInfo[] Commands(Type type)
        {
            // Declared only because we are just interessted in static methods defined within the class not within base-classes.
            var allCommands = typeof(SuperBiSecur2Command).GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);

            // With a null filter, every public static method declared on this class is returned
            // unfiltered. That includes Commands and AllCommands themselves, not just the command
            // factories.
            if (type == null)
            {
                return allCommands;
            }

            // Filled only with methods that carry the requested attribute. An attribute type
            // nobody uses yields an empty array, not null.
            List<System.Reflection.MethodInfo> typeFiltedCommands = new List<System.Reflection.MethodInfo>();

            foreach (System.Reflection.MethodInfo cmd in allCommands)
            {
                // GetCustomAttribute(Type) throws AmbiguousMatchException if a method carries more
                // than one attribute of the requested type. A method with none returns null and is
                // skipped.
                if (cmd.GetCustomAttribute(type) != null)
                {
                    typeFiltedCommands.Add(cmd);
                }
            }

            // The order follows the order reflection returns methods in, which the runtime does
            // not guarantee to be declaration order.
            return typeFiltedCommands.ToArray();
        }

        /// <summary>
        /// Filters MethodInfos of all Commands where the return-type is BiSecur2Command or BiSecur2Command<T>.
        /// 
        /// This is ever the factory-Methods (static) .
        /// 
        /// Methods with the return-type void do not define a BiSecur2Command and will be droped.
        /// 
        /// </summary>
        /// <returns></returns>
        public static System.Reflection.MethodInfo[] AllCommands()
        {
            // Declared only because we are just interessted in static methods defined within the class not within base-classes.
            var allMethods = typeof(SuperBiSecur2Command).GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
            // Collects the static factory methods whose return type marks them as a command.
            List<System.Reflection.MethodInfo> returnTypeFilteredCommands = new List<System.Reflection.MethodInfo>();
            
            foreach(System.Reflection.MethodInfo cmd in allMethods)
            {
                // Only these five exact closed return types count as commands. A new factory
                // method returning some other generic combination will be silently left out unless
                // its type is added here. Static helpers such as this method and Commands return
                // MethodInfo[], so they are excluded.
                if (cmd.ReturnType == typeof(BiSecur2Command) ||
                    cmd.ReturnType == typeof(BiSecur2Command<int>) ||
                    cmd.ReturnType == typeof(BiSecur2Command<string>) ||
                    cmd.ReturnType == typeof(BiSecur2Command<bool, bool, int, string>) ||
                    cmd.ReturnType == typeof(BiSecur2Command<string, int, string>))
                {
                    returnTypeFilteredCommands.Add(cmd);
                }
            }

            // Returns an empty array, never null, when no method matches.
            return returnTypeFilteredCommands.ToArray();
        }

        /// <summary>
        /// The attribute text is the marker callers see when commands are listed by attribute type.
        /// Changing it changes the displayed command name, not the bytes sent.
        /// </summary>
        [BiSecurControl("Demoboard Moduswechsel")]
        public static BiSecur2Command ChangeMode()
        {
            // Each factory builds a fresh Factory and a fresh command, so the returned objects
            // share no state.
            return new BiSecur2Command(new Factory().Moduswechsel(), BiSecur2Action.CHANGE_MODE);
        }

        [BiSecurControl("Demoboard Modusanfrage")]
        public static BiSecur2Command GetMode()
        {
            return new BiSecur2Command(new Factory().Modusanfrage(), BiSecur2Action.GET_MODE);
        }

        [BiSecurSender("Vererbung aktivieren")]
        public static BiSecur2Command<int> ActivateInheritance(int Channel)
        {
            // Channel is forwarded unchanged. Any range check is left to the factory.
            return new BiSecur2Command<int>(new Factory().VererbungAktivieren(Channel), BiSecur2Action.ACTIVATE_INHERITANCE);
        }

        [BiSecurSender("Vererbung deaktivieren")]
        public static BiSecur2Command DeactivateInheritance()
        {
            return new BiSecur2Command(new Factory().VererbungDeaktivieren(), BiSecur2Action.DEACTIVATE_INHERITANCE);
        }

        [BiSecurSender("Werksreset initial")]
        public static BiSecur2Command FactoryResetInitial()
        {
            return new BiSecur2Command(new Factory().WerksResetInitial(), BiSecur2Action.FACTORY_RESET_INITIAL);
        }

        [BiSecurSender("Werksreset normal")]
        public static BiSecur2Command FactoryResetNormal()
        {
            return new BiSecur2Command(new Factory().WerksResetNormal(), BiSecur2Action.FACTORY_RESET_NORMAL);
        }

        [BiSecurReceiver("Einlernen aktivieren")]
        public static BiSecur2Command ActivateTeaching()
        {
            return new BiSecur2Command(new Factory().EinlernenAktivieren(), BiSecur2Action.ACTIVATE_TEACHING);
        }

        [BiSecurReceiver("Einlernen deaktivieren")]
        public static BiSecur2Command DeactivateTeaching()
        {
            return new BiSecur2Command(new Factory().EinlernenDeaktivieren(), BiSecur2Action.DEACTIVATE_TEACHING);
        }

        [BiSecurReceiver("Alle Sender löschen")]
        public static BiSecur2Command DeleteAllSender()
        {
            return new BiSecur2Command(new Factory().AlleSenderLoeschen(), BiSecur2Action.DELETE_ALL_SENDER);
        }

        [BiSecurSender("BS1 Impuls")]
        public static BiSecur2Command<int> Impuls(int Channel)
        {
            // This BS1 pulse takes only a channel. The BS2 pulse further down goes through the
            // full BS2 instruction path instead.
            return new BiSecur2Command<int>(new Factory().Impuls(Channel), BiSecur2Action.IMPULSE);
        }

        [BiSecurSender("BS1 Statusabfrage")]
        public static BiSecur2Command RequestState()
        {
            return new BiSecur2Command(new Factory().StatusAbfrageInitiieren(), BiSecur2Action.REQUEST_STATE);
        }

        /// <summary>
        /// The BS2 door, light and mode commands all build the same BS2 instruction from the same
        /// four parameters. They differ only in the BiSecur2Action recorded on the command, so the
        /// content of instructionHexData decides what the board actually does.
        /// </summary>
        [BiSecurControl("BS2 Tor auf")]
        public static BiSecur2Command<bool, bool, int, string> OpenDoor(
            [BiSecurParameter("Remote", ParameterType.Default)] bool remote,
            [BiSecurParameter("Automatisch", ParameterType.Default)] bool automatic,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("NONE", ParameterType.HEX)] string instructionHexData)
        {
            // PadRight only appends '0' on the right until the string is 10 characters long. It
            // never shortens anything, so longer input reaches the factory unchanged. For example,
            // "A1" becomes "A100000000" and "" becomes "0000000000". A null instructionHexData
            // throws NullReferenceException here, before the factory is reached.
            return new BiSecur2Command<bool, bool, int, string>(new Factory().BS2BefehlSenden(remote, automatic, memberNumber, instructionHexData.PadRight(10, '0')), BiSecur2Action.OPEN_DOOR);
        }

        [BiSecurControl("BS2 Tor zu")]
        public static BiSecur2Command<bool, bool, int, string> CloseDoor(
            [BiSecurParameter("Remote", ParameterType.Default)] bool remote,
            [BiSecurParameter("Automatisch", ParameterType.Default)] bool automatic,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("NONE", ParameterType.HEX)] string instructionHexData)
        {
            // Same padding rule as OpenDoor: right-padded with '0' to at least 10 characters.
            return new BiSecur2Command<bool, bool, int, string>(new Factory().BS2BefehlSenden(remote, automatic, memberNumber, instructionHexData.PadRight(10, '0')), BiSecur2Action.CLOSE_DOOR);
        }

        [BiSecurControl("BS2 Verriegeln")]
        public static BiSecur2Command<bool, bool, int, string> LockLatch(
            [BiSecurParameter("Remote", ParameterType.Default)] bool remote,
            [BiSecurParameter("Automatisch", ParameterType.Default)] bool automatic,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("NONE", ParameterType.HEX)] string instructionHexData)
        {
            return new BiSecur2Command<bool, bool, int, string>(new Factory().BS2BefehlSenden(remote, automatic, memberNumber, instructionHexData.PadRight(10, '0')), BiSecur2Action.LOCK_LATCH);
        }

        [BiSecurControl("BS2 Entriegeln")]
        public static BiSecur2Command<bool, bool, int, string> UnlockLatch(
            [BiSecurParameter("Remote", ParameterType.Default)] bool remote,
            [BiSecurParameter("Automatisch", ParameterType.Default)] bool automatic,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("NONE", ParameterType.HEX)] string instructionHexData)
        {
            return new BiSecur2Command<bool, bool, int, string>(new Factory().BS2BefehlSenden(remote, automatic, memberNumber, instructionHexData.PadRight(10, '0')), BiSecur2Action.UNLOCK_LATCH);
        }

        [BiSecurControl("BS2 Lüftungsposition aktiv/inaktiv")]
        public static BiSecur2Command<bool, bool, int, string> VentilationPosition(
            [BiSecurParameter("Remote", ParameterType.Default)] bool remote,
            [BiSecurParameter("Automatisch", ParameterType.Default)] bool automatic,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("NONE", ParameterType.HEX)] string instructionHexData)
        {
            return new BiSecur2Command<bool, bool, int, string>(new Factory().BS2BefehlSenden(remote, automatic, memberNumber, instructionHexData.PadRight(10, '0')), BiSecur2Action.SWITCH_VENTILATION_POSITION);
        }

        [BiSecurControl("BS2 Licht an/aus")]
        public static BiSecur2Command<bool, bool, int, string> SwitchLight(
            [BiSecurParameter("Remote", ParameterType.Default)] bool remote,
            [BiSecurParameter("Automatisch", ParameterType.Default)] bool automatic,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("NONE", ParameterType.HEX)] string instructionHexData)
        {
            return new BiSecur2Command<bool, bool, int, string>(new Factory().BS2BefehlSenden(remote, automatic, memberNumber, instructionHexData.PadRight(10, '0')), BiSecur2Action.SWITCH_LIGHT);
        }

        [BiSecurControl("BS2 Teilöffnung aktiv/inaktiv")]
        public static BiSecur2Command<bool, bool, int, string> SwitchPartialOpening(
            [BiSecurParameter("Remote", ParameterType.Default)] bool remote,
            [BiSecurParameter("Automatisch", ParameterType.Default)] bool automatic,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("NONE", ParameterType.HEX)] string instructionHexData)
        {
            return new BiSecur2Command<bool, bool, int, string>(new Factory().BS2BefehlSenden(remote, automatic, memberNumber, instructionHexData.PadRight(10, '0')), BiSecur2Action.SWITCH_PARTIAL_OPENING);
        }

        [BiSecurControl("BS2 Vacation aktiv/inaktiv")]
        public static BiSecur2Command<bool, bool, int, string> SwitchVacation(
            [BiSecurParameter("Remote", ParameterType.Default)] bool remote,
            [BiSecurParameter("Automatisch", ParameterType.Default)] bool automatic,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("NONE", ParameterType.HEX)] string instructionHexData)
        {
            return new BiSecur2Command<bool, bool, int, string>(new Factory().BS2BefehlSenden(remote, automatic, memberNumber, instructionHexData.PadRight(10, '0')), BiSecur2Action.SWITCH_VACATION);
        }

        [BiSecurSender("BS2 Menüeintrag schreiben")]
        public static BiSecur2Command<string, int, string> SendMenue(
            [BiSecurParameter("Befehlsdaten", ParameterType.HEX)] string instructionHexData,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("Nutzdaten", ParameterType.HEX)] string hexData)
        {
            // The instruction data is padded to 12 characters and the payload to 34, both with '0'
            // on the right. A 6-character payload such as "0102FF" is sent as "0102FF" followed by
            // 28 zeros. Input longer than these widths is not cut. A null for either string throws
            // before the factory is called.
            return new BiSecur2Command<string, int, string>(new Factory().BS2DatenSenden(instructionHexData.PadRight(12, '0'), memberNumber, hexData.PadRight(34, '0')), BiSecur2Action.WRITE_MENUE);
        }

        [BiSecurSender("BS2 Impuls")]
        public static BiSecur2Command<bool, bool, int, string> BiSecur2SendImpulse(
            [BiSecurParameter("Remote", ParameterType.Default)] bool remote,
            [BiSecurParameter("Automatisch", ParameterType.Default)] bool automatic,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("NONE", ParameterType.HEX)] string instructionHexData)
        {
            return new BiSecur2Command<bool, bool, int, string>(new Factory().BS2BefehlSenden(remote, automatic, memberNumber, instructionHexData.PadRight(10, '0')), BiSecur2Action.IMPULSE_BS2);
        }

        [BiSecurSender("BS2 Multiple Impulse")]
        public static BiSecur2Command<bool, bool, int, string> BiSecur2SendMultipleImpulses(
            [BiSecurParameter("Remote", ParameterType.Default)] bool remote,
            [BiSecurParameter("Automatisch", ParameterType.Default)] bool automatic,
            [BiSecurParameter("Entfällt", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("Befehlsdaten", ParameterType.HEX)] string instructionHexData)
        {
            // The memberNumber parameter is marked "Entfällt", but it is still passed to the
            // factory exactly like the other BS2 commands.
            return new BiSecur2Command<bool, bool, int, string>(new Factory().BS2BefehlSenden(remote, automatic, memberNumber, instructionHexData.PadRight(10, '0')), BiSecur2Action.MULTIPLE_IMPULSES_BS2);
        }

        [BiSecurSender("BS2 Befehl senden")]
        public static BiSecur2Command<bool, bool, int, string> BiSecur2SendInstruction(
            [BiSecurParameter("Remote", ParameterType.Default)] bool remote,
            [BiSecurParameter("Automatisch", ParameterType.Default)] bool automatic,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("Befehlsdaten", ParameterType.HEX)] string instructionHexData)
        {
            return new BiSecur2Command<bool, bool, int, string>(new Factory().BS2BefehlSenden(remote, automatic, memberNumber, instructionHexData.PadRight(10, '0')), BiSecur2Action.INSTRUCTION);
        }

        [BiSecurSender("BS2 Daten senden")]
        public static BiSecur2Command<string, int, string> BiSecur2SendData(
            [BiSecurParameter("Befehlsdaten", ParameterType.HEX)] string instructionHexData,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("Nutzdaten", ParameterType.HEX)] string hexData)
        {
            // Same padding as SendMenue: 12 characters for the instruction data and 34 for the
            // payload, both filled with '0' on the right.
            return new BiSecur2Command<string, int, string>(new Factory().BS2DatenSenden(instructionHexData.PadRight(12, '0'), memberNumber, hexData.PadRight(34, '0')), BiSecur2Action.SEND_DATA);
        }

        [BiSecurSender("BS2 Daten abfragen")]
        public static BiSecur2Command<string, int, string> BiSecur2GetData(
            [BiSecurParameter("Befehlsdaten", ParameterType.HEX)] string instructionHexData,
            [BiSecurParameter("Teilnehmernummer", ParameterType.Default)] int memberNumber,
            [BiSecurParameter("NONE", ParameterType.HEX)] string hexData)
        {
            // Unlike the two send-data commands, the instruction data is padded to 10 characters
            // here rather than 12, while the payload is still padded to 34. Keep these widths as
            // they stand when this line is edited.
            return new BiSecur2Command<string, int, string>(new Factory().BS2DatenAbfragen(instructionHexData.PadRight(10, '0'), memberNumber, hexData.PadRight(34, '0')), BiSecur2Action.GET_DATA);
        }

        /// <summary>
        /// 
        /// Event for a successfully sent command.
        /// 
        /// </summary>
        private event Action<string> OnTestCommanndSendSucceded = delegate { };

        /// <summary>
        /// Event for a failed command.
        /// </summary>
        private event Action<ErrorReport> OnCommandSendFailed = delegate { };
    }

    /// <summary>
    /// Represents a BiSecur2 Command without type parameters.
    /// </summary>
    public class BiSecur2Command : SuperBiSecur2Command
    {
        /// <summary>
        /// Return the container for the constructor generic BiSecur2Command.
        /// </summary>
        public Container Container { get; private set; }

        /// <summary>
        /// Creates the BiSecur2Command of type BiSecur2Command without values.
        /// </summary>
        public BiSecur2Command() { }

        /// <summary>
        /// Creates the BiSecur2Command with a Container of type <see cref="Container"/>.
        /// </summary>
        public BiSecur2Command(Container container, BiSecur2Action biSecur2Action) : base(biSecur2Action)
        {
            // The container is only settable here. After the parameterless constructor it stays
            // null.
            Container = container;                                                   
        }

        /// <summary>
        /// Gives the message with the constructor generic BiSecur2Command.
        /// </summary>
        public override string ToString()
        {
            // Throws NullReferenceException when this command was built with the parameterless
            // constructor, because Container is then null.
            return Container.ToString();
        }
    }

    /// <summary>
    /// Represents a BiSecur2 Command with one type parameter.
    /// </summary>
    public class BiSecur2Command<T> : SuperBiSecur2Command
    {
        /// <summary>
        /// Return the container for the constructor generic BiSecur2Command.
        /// </summary>
        public Container<T> Container { get; private set; }

        /// <summary>
        /// Creates the BiSecur2Command of type BiSecur2Command{T} without values.
        /// </summary>
        public BiSecur2Command() { }

        /// <summary>
        /// Creates the BiSecur2Command with a Container of type <see cref="Container{T}"/>.
        /// </summary>
        public BiSecur2Command(Container<T> container, BiSecur2Action biSecur2Action) : base(biSecur2Action)
        {
            // Single assignment point for the one-parameter container. Otherwise it stays null.
            Container = container;
        }

        /// <summary>
        /// Gives the message with the constructor generic BiSecur2Command.
        /// </summary>
        public override string ToString()
        {
            // Throws NullReferenceException if Container was never set by the parameterless
            // constructor.
            return Container.ToString();
        }
    }

    /// <summary>
    /// Represents a BiSecur2 Command with three type parameter.
    /// </summary>
    public class BiSecur2Command<T1, T2, T3> : SuperBiSecur2Command
    {
        /// <summary>
        /// Return the container for the constructor generic BiSecur2Command.
        /// </summary>
        public Container<T1, T2, T3> Container { get; private set; }

        /// <summary>
        /// Creates the BiSecur2Command of type BiSecur2Command{T1, T2, T3} without values.
        /// </summary>
        public BiSecur2Command() { }

        /// <summary>
        /// Creates the BiSecur2Command with a Container of type <see cref="Container{T1, T2, T3}"/>.
        /// </summary>
        public BiSecur2Command(Container<T1, T2, T3> container, BiSecur2Action biSecur2Action) : base(biSecur2Action)
        {
            // Single assignment point for the three-parameter container. Otherwise it stays null.
            Container = container;
        }

        /// <summary>
        /// Gives the message with the constructor generic BiSecur2Command.
        /// </summary>
        public override string ToString()
        {
            // Throws NullReferenceException if Container was never set by the parameterless
            // constructor.
            return Container.ToString();
        }
    }

    /// <summary>
    /// Represents a BiSecur2 Command with four type parameter.
    /// </summary>
    public class BiSecur2Command<T1, T2, T3, T4> : SuperBiSecur2Command
    {
        /// <summary>
        /// Return the container for the constructor generic BiSecur2Command.
        /// </summary>
        public Container<T1, T2, T3, T4> Container { get; private set; }

        /// <summary>
        /// Creates the BiSecur2Command of type BiSecur2Command{T1, T2, T3, T4} without values.
        /// </summary>
        public BiSecur2Command() { }

        /// <summary>
        /// Creates the BiSecur2Command with a Container of type <see cref="Container{T1, T2, T3, T4}"/>.
        /// </summary>
        public BiSecur2Command(Container<T1, T2, T3, T4> container, BiSecur2Action biSecur2Action) : base(biSecur2Action)
        {
            // Single assignment point for the four-parameter container. Otherwise it stays null.
            Container = container;
        }

        /// <summary>
        /// Transforms a BiSecur2Command into it's content.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The text is whatever the container produces. It throws NullReferenceException when
            // Container is null.
            return Container.ToString();
        }
    }
}
