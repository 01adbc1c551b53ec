/*
 * Tracks one device command through a small state machine and reports its outcome on the command
 * at the end. Callers move it from INITIAL to IN_PROGRESS, then to ERROR or FINISHED.
 * TryTransitionToFinal then dispatches failure or completion and sets FINAL.
 */
using SAL.BlueConnect.API.Devices;
using SAL.BlueConnect.API.Keys;
using UTIL.Extensions;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO.Router
{
    public class IOActionCommand
    {
        private IOCommandState _ioCommandState;
        /// <summary>
        /// Saved by TransitionToError so TryTransitionToFinal can forward it; otherwise it stays
        /// null.
        /// </summary>
        private ErrorReport _error;

        public DeviceCommand Command { get; }
        public IOCommandState IOCommandState
        {
            get
            {
                return _ioCommandState;
            }
        }
        public IOActionCommand(DeviceCommand deviceCommand)
        {
            Command = deviceCommand;
            _ioCommandState = IOCommandState.INITIAL;
        }

        public void TransitionToInProgress()
        {
            _ioCommandState = IOCommandState.IN_PROGRESS;
        }

        public void TransitionToError(ErrorReport error)
        {
            _ioCommandState = IOCommandState.ERROR;
            _error = error;
        }

        public void TransitionToFinished()
        {
            _ioCommandState = IOCommandState.FINISHED;
        }

        public void TryTransitionToFinal()
        {
            switch (_ioCommandState)
            {
                // A command that never started stays in INITIAL: nothing is dispatched, and the
                // return skips the final assignment to FINAL.
                case IOCommandState.INITIAL:
                    //ERROR: Something went really wrong here
                    return;
                // Closing while still in progress means the command never finished, so it is
                // failed with code 304 and that code's description.
                case IOCommandState.IN_PROGRESS:
                    Command.dispatchCommandFailed(new ErrorReport(304, IntExtensions.GetDescription(304)));
                    break;
                case IOCommandState.ERROR:
                    Command.dispatchCommandFailed(_error);
                    break;
                case IOCommandState.FINISHED:
                    Command.dispatchComandComplete();
                    break;
                // Calling this again after FINAL marks the key used and dispatches completion a
                // second time.
                case IOCommandState.FINAL:
                    if (Command != null && Command.Key != null)
                    {
                        Command.Key.State |= KeyState.KEY_USED;
                    }
                    Command.dispatchComandComplete();
                    break;
                default:
                    if (Command != null && Command.Key != null)
                    {
                        Command.Key.State |= KeyState.KEY_USED;
                    }
                    Command.dispatchComandComplete();
                    break;
            }
            _ioCommandState = IOCommandState.FINAL;
        }


        //private method so no one sets FINAL
        private void TransitionToFinal()
        {

        }
    }
}
