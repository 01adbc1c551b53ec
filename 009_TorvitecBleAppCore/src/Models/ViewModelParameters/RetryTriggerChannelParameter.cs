/*
 * Mutable struct with public fields pairing a channel view model with a message; neither is
 * checked for null.
 */
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models.ViewModelParameters
{
    public struct RetryTriggerChannelParameter
    {
        public string Message;

        public ChannelItemViewModel Channel;

        public RetryTriggerChannelParameter(ChannelItemViewModel channel, string message)
        {
            Message = message;
            this.Channel = channel;
        }
    }

}
