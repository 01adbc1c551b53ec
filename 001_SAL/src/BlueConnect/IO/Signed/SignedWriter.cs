/*
 * Turns a device command into a signed request frame and writes it to a notifying stream in chunks
 * of at most 20 bytes. WriteNotification checks the action's IO area, builds the matching command
 * through createCommand, attaches key and root id, and serializes it with the key data and the
 * cached challenge. The result gets a three-byte header and waits in SendBuffer. The first chunk
 * is written at once, and each OnDataSend event from the stream writes the next one until an event
 * finds the buffer empty. SendBuffer, OutStream and OutWriter are instance fields, so a second
 * call before a frame is done replaces them.
 */
using System;
using System.Linq;
using PAL.RemoteDevices;
using PAL.Streaming;
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Keys;
using SAL.BlueConnect.Cache;
using UTIL.Logging;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO.Signed
{
    internal class SignedWriter
    {
        /// <summary>
        /// Maximum bytes written per round; longer frames are split across several OnDataSend
        /// events.
        /// </summary>
        private const int PAYLOAD_SIZE = 20;
        private IOCache cache;
        private NotifingStream OutStream;
        private System.IO.BinaryWriter OutWriter;
        /// <summary>
        /// Bytes of the current frame not yet written; null after the last chunk, which tells
        /// OutStream_OnDataSend to stop.
        /// </summary>
        private byte[] SendBuffer;
        private bool isSending;

        public SignedWriter(IOCache cache)
        {
            this.cache = cache;
        }

        public bool WriteNotification(RemoteDevice device, NotifingStream outStream, DeviceAction action, DeviceCommand command)
        {
            //Get IOAccessArea for ActionID's HighByte
            byte actionHighByte = (byte)(((UInt32)action & UInt32.Parse("00FF0000", System.Globalization.NumberStyles.AllowHexSpecifier)) >> 16);

            //Get signedCommandId for ActionID's LowByte
            UInt16 commandId = (UInt16)((UInt32)action & UInt32.Parse("0000FFFF", System.Globalization.NumberStyles.AllowHexSpecifier));

            // The action packs an IO area in bits 16–23 and the command id in bits 0–15, so
            // 0x00010005 gives high byte 0x01 and commandId 5. Any area other than 0x01 is logged
            // and rejected with false before the stream is touched.
            if (actionHighByte != 0x01)
            {
                Log.Warn("Possible Routing Problem! (Signed IO received Write Action with Id 0x" + actionHighByte.ToString("X2") + ")", "E:\\Jenkins\\Builds\\TelnoTra-Telnotra_Complete_Deployment_Torvitec_57361\\ble-libraries\\2_SAL\\Sourcecode\\BlueConnect\\IO\\Signed\\writer\\SignedWriter.cs", 43);
                return false;
            }

            SignedCommandBase command_to_sent = createCommand(command, commandId);
            command_to_sent.RootId = 0;

            // A root registration without a key gets a new RegisterKey from the device id, an
            // empty serial number, the current time and the cached register key. It is stored on
            // the DeviceCommand as well, and the cast holds because createCommand returns a
            // RegisterRootCmd for this action.
            if (command.Action == DeviceAction.REGISTER_ROOT && (command.Key == null))
            {
                //if this is a Register-Command and the regkey is null -> we created the key and have to tell everyone about it
                command.Key = new RegisterKey(new KeyInfo() { Device = device.Id, DeviceSerialNo = "" }, DateTime.Now, cache.RegisterKey);
                (command_to_sent as RegisterRootCmd).Key = command.Key;
            }
            
            // Relay switch commands carry the key themselves; createCommand builds them without
            // one.
            if (command_to_sent is SwitchRelaisCmd)
            {
                (command_to_sent as SwitchRelaisCmd).Key = command.Key;
                
            }
            
            // Replaces the 0 set above. command.Key must not be null here; for a keyless
            // REGISTER_ROOT the block above has just created one.
            command_to_sent.RootId = command.Key.RootID;

            // Logs, as hex text, the challenge about to sign this request.
            cache.LogList.SetEvent(LogEvent.IoChallengeUse, BitConverter.ToString(cache.Challenge));
            byte[] data = command_to_sent.Serialize(command.Key.Data, cache.Challenge);

            OutStream = outStream;
            OutWriter = new System.IO.BinaryWriter(outStream);
            OutStream.OnDataSend += OutStream_OnDataSend;
            OutStream.OnError += ((sender, e) => { Log.Error("OutStream error: (0x" + e.Error.Code.ToString("X4") + ") " + e.Error.Message, "E:\\Jenkins\\Builds\\TelnoTra-Telnotra_Complete_Deployment_Torvitec_57361\\ble-libraries\\2_SAL\\Sourcecode\\BlueConnect\\IO\\Signed\\writer\\SignedWriter.cs", 88); });
            // Frame layout: byte 0 is the message type and bytes 1–2 hold the total length
            // including the header, in BitConverter's platform byte order, followed by the
            // serialized command. With 30 data bytes the frame is 33 bytes: a 20-byte chunk, then
            // 13.
            SendBuffer = new byte[(UInt16)data.Length + 3];
            SendBuffer[0] = 0x01; // message type (REQ)
            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)(data.Length+3)), 0, SendBuffer, 1, 2); // message size
            Buffer.BlockCopy(data, 0, SendBuffer, 3, data.Length);
            sendPackage();
            
            // isSending keeps its default false in this class, so this returns true once the first
            // chunk is written; the rest follow from OutStream_OnDataSend.
            return !isSending;
        }

        private void OutStream_OnDataSend(object sender, EventArgs e)
        {
            // Once the buffer is used up, the next send event detaches this handler. In the
            // 33-byte example the first event writes the last 13 bytes and the second lands here.
            if (SendBuffer == null)
            {
                FinishSendingPackages();
                return;
            }

            sendPackage();
        }

        private void sendPackage()
        {
            byte[] package = null;
            // A remainder of 20 bytes or less goes out whole and clears SendBuffer; a longer one
            // gives up its first 20 bytes and keeps the rest.
            if (SendBuffer.Length <= SignedWriter.PAYLOAD_SIZE)
            {
                package = SendBuffer;
                SendBuffer = null;
            }
            else
            {
                package = SendBuffer.Take(SignedWriter.PAYLOAD_SIZE).ToArray();
                SendBuffer = SendBuffer.Skip(SignedWriter.PAYLOAD_SIZE).ToArray();
            }
            
            // BinaryWriter.Write(byte[]) writes the raw bytes with no length prefix, and Flush
            // pushes them to the stream.
            OutWriter.Write(package);
            OutWriter.Flush();
        }

        private void FinishSendingPackages()
        {
            OutStream.OnDataSend -= OutStream_OnDataSend;
        }

        /// <summary>
        /// Converter for Commands nad "tansport"-Keys to IOCommands
        /// </summary>
        /// <param name="deviceCommand"> the command to send</param>
        /// <param name="commandId"> the action id</param>
        /// <returns></returns>
        SignedCommandBase createCommand(DeviceCommand deviceCommand, UInt16 commandId)
        {
            // Actions without a payload get an EmptyCmd carrying only the id. REBOOT, DFU_RESET
            // and unknown actions get SignedCommandBase.Empty, which is built without the id.
            switch (deviceCommand.Action)
            {
                case DeviceAction.REGISTER_ROOT:
                    return new RegisterRootCmd(commandId, deviceCommand.Action)
                    {
                        Username = "ArnoNym",
                        Key = deviceCommand.Key
                    };

                case DeviceAction.GET_LOG:
                    return new EmptyCmd(commandId);

                case DeviceAction.SET_CLOCK:
                    return new DeviceTimeCmd(commandId, deviceCommand.Action);

                case DeviceAction.GET_CLOCK:
                    return new EmptyCmd(commandId);

                // All six channels use SwitchRelaisCmd and differ only in the action passed in.
                case DeviceAction.CHANNEL_1:
                    return new SwitchRelaisCmd(commandId, deviceCommand.Action);

                case DeviceAction.CHANNEL_2:
                    return new SwitchRelaisCmd(commandId, deviceCommand.Action);

                case DeviceAction.CHANNEL_3:
                    return new SwitchRelaisCmd(commandId, deviceCommand.Action);

                case DeviceAction.CHANNEL_4:
                    return new SwitchRelaisCmd(commandId, deviceCommand.Action);

                case DeviceAction.CHANNEL_5:
                    return new SwitchRelaisCmd(commandId, deviceCommand.Action);

                case DeviceAction.CHANNEL_6:
                    return new SwitchRelaisCmd(commandId, deviceCommand.Action);
                case DeviceAction.GET_BLOCKLIST:
                    return new EmptyCmd(commandId);
                case DeviceAction.BLOCK_ROOT:
                    // The as cast yields null when DeviceCommandData is not an AuthenticationKey,
                    // and that null goes on to BlockKeyCmd.
                    return new BlockKeyCmd(commandId, deviceCommand.DeviceCommandData as AuthenticationKey);
                case DeviceAction.BLOCK_USER:
                    return new BlockKeyCmd(commandId, deviceCommand.DeviceCommandData as AuthenticationKey);
                case DeviceAction.ROOT_NAMES:
                    return new EmptyCmd(commandId);
                case DeviceAction.SOFTWARE_VERSION:
                    return new EmptyCmd(commandId);
                case DeviceAction.BLOCK_OTK:
                    return new BlockKeyCmd(commandId, deviceCommand.DeviceCommandData as AuthenticationKey);
                case DeviceAction.REBOOT:
                    return SignedCommandBase.Empty;
                case DeviceAction.DFU_RESET:
                    return SignedCommandBase.Empty;
                case DeviceAction.FACTORY_RESET:
                    return new EmptyCmd(commandId);
                case DeviceAction.GET_PROPERTIES:
                    return new EmptyCmd(commandId);
                case DeviceAction.GET_SELECTED_PROPERTIES:
                    return new GetSelectedPropertiesCmd(commandId, deviceCommand.DeviceCommandData as System.Collections.Generic.List<Byte>);
                case DeviceAction.SET_PROPERTIES:
                    // DeviceCommandData must be a list of (property id, value) pairs; null or any
                    // other type makes the cast null and ToArray throw a NullReferenceException.
                    return new PropertyListCmd(commandId, (deviceCommand.DeviceCommandData as System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Byte,Int16>>).ToArray());

                case DeviceAction.SOFTWARE_VERSION_STRG:
                    return new EmptyCmd(commandId);
                case DeviceAction.SOFTWARE_VERSION_DISPLAY:
                    return new EmptyCmd(commandId);
                case DeviceAction.READ_SERVICE_DATA:
                    return new EmptyCmd(commandId);
                case DeviceAction.READ_SERVICE_ERRORS:
                    return new EmptyCmd(commandId);
                case DeviceAction.READ_PRODUCTION_DATA_STRG:
                    return new EmptyCmd(commandId);
                case DeviceAction.READ_PRODUCTION_DATA_DISPLAY:
                    return new EmptyCmd(commandId);
                case DeviceAction.SET_CLOCK_TIMEZONE:
                    return new DeviceTimeCmd(commandId, DeviceAction.SET_CLOCK_TIMEZONE);
                case DeviceAction.GET_CLOCK_TIMEZONE:
                    return new EmptyCmd(commandId);
                default:
                    // An unmapped action is only logged, and its empty command is still serialized
                    // and sent by WriteNotification.
                    Log.Warn("Unknown DeviceAction: " + deviceCommand.Action.ToString(), "E:\\Jenkins\\Builds\\TelnoTra-Telnotra_Complete_Deployment_Torvitec_57361\\ble-libraries\\2_SAL\\Sourcecode\\BlueConnect\\IO\\Signed\\writer\\SignedWriter.cs", 226);
                    return SignedCommandBase.Empty;
            }
        }
    }
}
