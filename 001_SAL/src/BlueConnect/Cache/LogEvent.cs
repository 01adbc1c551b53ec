/*
 * The I/O stages that can be logged, from readiness through commands, notifications and sequences
 * to disconnect, with the implicit values 0 to 15.
 */
namespace SAL.BlueConnect.Cache
{
    public enum LogEvent
    {
        IoReady,
        IoConnectionFailed,
        IoSendCommandSuccess,
        IoSendCommandFailed,
        IoReceivedNotification,
        IoActionComplete,
        IoSequenceComplete,
        IoSequenceFailed,
        IoDisconnected,
        IoDisconnecting,
        /// <summary>
        /// The four IoFinished members match the SUCCESS, FAILED_TO_CONNECT, FAILED_TO_SEND and
        /// FAILED_REC_TIMEOUT results of IORouterResult.
        /// </summary>
        IoFinishedSuccess,
        IoFinishedConnectFailed,
        IoFinishedSendFailed,
        IoFinishedRecTimeout,
        IoChallengeUse,
        IoNotificationReceived
    }
}
