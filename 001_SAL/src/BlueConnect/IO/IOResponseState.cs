/*
 * Carries the outcome of reading one response package: whether it was the last package of a
 * response, whether a sequence error arrived, an optional error report, and whether it was an
 * event notification. The subclass differs only in setting the event flag when it is constructed.
 */
using System;
using UTIL.StateReportHandling;

namespace SAL.BlueConnect.IO
{
    class IOResponseState
    {
        public Boolean LastResponsePackageReceived { get; set; }
        public Boolean SequenceErrorReceived { get; set; }

        public Boolean IsEventNotification { get; set; }

        public ErrorReport ResponseError { get; set; }

        /// <summary>
        /// ResponseError stays null and IsEventNotification stays false unless they are set later.
        /// </summary>
        public IOResponseState()
        {
            LastResponsePackageReceived = false;
            SequenceErrorReceived = false;
        }

        public IOResponseState(Boolean lastResponsePackage)
        {
            LastResponsePackageReceived = lastResponsePackage;
            SequenceErrorReceived = false;
        }

        public IOResponseState(Boolean lastResponsePackage, Boolean sequenceErrorReceived, ErrorReport responseError)
        {
            LastResponsePackageReceived = lastResponsePackage;
            SequenceErrorReceived = sequenceErrorReceived;
            ResponseError = responseError;
        }
    }

    class IOEventResponseState : IOResponseState
    {
        internal IOEventResponseState() : base()
        {
            IsEventNotification = true;
        }
    }
}
