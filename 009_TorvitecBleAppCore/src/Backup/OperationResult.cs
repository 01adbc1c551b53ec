/*
 * Describes the outcome of one backup operation as a state plus, for one case, the remote backup's
 * origin. The static factories are the usual way to build results. Every factory except
 * SkippedDifferentDevice uses the one-argument constructor and leaves RemoteOrigin null, so
 * consumers should read RemoteOrigin only when State is SkippedDifferentDevice.
 */
using Torvitec.BleApp.Core.Models;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Backup
{
    public class OperationResult
    {
        public OperationResultState State
        {
            get;
        }

        public IBackupOriginInfo RemoteOrigin
        {
            get;
        }

        public OperationResult(OperationResultState state)
        {
            State = state;
        }

        /// <summary>
        /// Chains to the state-only constructor first, then guards and stores the origin; this
        /// constructor is the only path that sets RemoteOrigin.
        /// </summary>
        public OperationResult(OperationResultState state, IBackupOriginInfo remoteOrigin) : this(state)
        {
            Guard.NotNull(remoteOrigin, nameof(remoteOrigin));

            RemoteOrigin = remoteOrigin;
        }

        #region Static Methods
        public static OperationResult Updated()
        {
            return new OperationResult(OperationResultState.Updated);
        }

        public static OperationResult SkippedCurrent()
        {
            return new OperationResult(OperationResultState.SkippedCurrent);
        }

        public static OperationResult SkippedArchaic()
        {
            return new OperationResult(OperationResultState.SkippedArchaic);
        }

        public static OperationResult SkippedNoData()
        {
            return new OperationResult(OperationResultState.SkippedNoData);
        }

        public static OperationResult Unavailable()
        {
            return new OperationResult(OperationResultState.Unavailable);
        }

        public static OperationResult RecordVersionMismatch()
        {
            return new OperationResult(OperationResultState.RecordVersionMismatch);
        }

        public static OperationResult SkippedDifferentDevice(IBackupOriginInfo originInfo)
        {
            // Guarded here as well, so a null origin is reported under this method's own parameter
            // name rather than the constructor's.
            Guard.NotNull(originInfo, nameof(originInfo));

            return new OperationResult(OperationResultState.SkippedDifferentDevice, originInfo);
        }

        #endregion
    }
}
