/*
 * Fixes the callback target type TTarget once, so callers name only the remaining type arguments,
 * and forwards every overload unchanged to the non-generic TaskFromCallbackPatternFactory. In each
 * overload, method is handed a success action and an error action to pass to a callback-style
 * call. successCallback and errorCallback receive those callbacks' arguments plus the
 * TaskCompletionSource of the returned task, so they set its result. The overloads differ in the
 * number of success arguments and in the error signature.
 */
using System;
using System.Threading.Tasks;
using SAL.BlueConnect.API.Devices;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api.Devices
{
    public static class TaskFromCallbackPatternFactory<TTarget>
    {
        /// <summary>
        /// Here the error side takes two arguments of any types, unlike the overloads below that
        /// fix them to DeviceCommand and ErrorReport.
        /// </summary>
        public static Task<TResult> Call<TSuccessArg1, TErrorArg1, TErrorArg2, TResult>(Action<Action<TTarget, TSuccessArg1>, Action<TErrorArg1, TErrorArg2>> method, Action<TTarget, TSuccessArg1, TaskCompletionSource<TResult>> successCallback, Action<TErrorArg1, TErrorArg2, TaskCompletionSource<TResult>> errorCallback)
        {
            return TaskFromCallbackPatternFactory.Call<TTarget, TSuccessArg1, TErrorArg1, TErrorArg2, TResult>(method, successCallback, errorCallback);
        }

        /// <summary>
        /// This is the only overload whose error action carries just an ErrorReport, without a
        /// DeviceCommand.
        /// </summary>
        public static Task<TResult> CallWithStandardError<TSuccessArg1, TSuccessArg2, TResult>(Action<Action<TTarget, TSuccessArg1, TSuccessArg2>, Action<ErrorReport>> method, Action<TTarget, TSuccessArg1, TSuccessArg2, TaskCompletionSource<TResult>> successCallback, Action<ErrorReport, TaskCompletionSource<TResult>> errorCallback = null)
        {
            return TaskFromCallbackPatternFactory.CallWithStandardError<TTarget, TSuccessArg1, TSuccessArg2, TResult>(method, successCallback, errorCallback);
        }

        /// <summary>
        /// Success carries only the target, and the completion source is typed TTarget, so TTarget
        /// is used as both target and result type.
        /// </summary>
        public static Task CallWithStandardError(Action<Action<TTarget>, Action<DeviceCommand, ErrorReport>> method, Action<TTarget, TaskCompletionSource<TTarget>> successCallback, Action<DeviceCommand, ErrorReport, TaskCompletionSource<TTarget>> errorCallback = null)
        {
            return TaskFromCallbackPatternFactory.CallWithStandardError<TTarget, TTarget>(method, successCallback, errorCallback);
        }

        /// <summary>
        /// The single success argument is the result type itself, so TResult is forwarded as both
        /// TSuccessArg1 and TResult.
        /// </summary>
        public static Task<TResult> CallWithStandardError<TResult>(Action<Action<TTarget, TResult>, Action<DeviceCommand, ErrorReport>> method, Action<TTarget, TResult, TaskCompletionSource<TResult>> successCallback, Action<DeviceCommand, ErrorReport, TaskCompletionSource<TResult>> errorCallback = null)
        {
            return TaskFromCallbackPatternFactory.CallWithStandardError<TTarget, TResult, TResult>(method, successCallback, errorCallback);
        }

        public static Task<TResult> CallWithStandardError<TSuccessArg1, TSuccessArg2, TResult>(Action<Action<TTarget, TSuccessArg1, TSuccessArg2>, Action<DeviceCommand, ErrorReport>> method, Action<TTarget, TSuccessArg1, TSuccessArg2, TaskCompletionSource<TResult>> successCallback, Action<DeviceCommand, ErrorReport, TaskCompletionSource<TResult>> errorCallback = null)
        {
            return TaskFromCallbackPatternFactory.CallWithStandardError<TTarget, TSuccessArg1, TSuccessArg2, TResult>(method, successCallback, errorCallback);
        }

        public static Task<TResult> CallWithStandardError<TSuccessArg1, TSuccessArg2, TSuccessArg3, TResult>(Action<Action<TTarget, TSuccessArg1, TSuccessArg2, TSuccessArg3>, Action<DeviceCommand, ErrorReport>> method, Action<TTarget, TSuccessArg1, TSuccessArg2, TSuccessArg3, TaskCompletionSource<TResult>> successCallback, Action<DeviceCommand, ErrorReport, TaskCompletionSource<TResult>> errorCallback = null)
        {
            return TaskFromCallbackPatternFactory.CallWithStandardError<TTarget, TSuccessArg1, TSuccessArg2, TSuccessArg3, TResult>(method, successCallback, errorCallback);
        }
    }
}
