using System.CodeDom.Compiler;
using Torvitec.App.Core.Extensions;
using Torvitec.Core;
using SAL.BlueConnect.API.Devices;
using UTIL.StateReportHandling;

namespace Torvitec.App.Core.BlueConnect.Api.Devices;

[GeneratedCode("TaskFromCallbackPatternFactory compiler", "1")]
public static class TaskFromCallbackPatternFactory
{
	public static Task<TResult> Call<TSuccessArg1, TErrorArg1, TErrorArg2, TResult>(Action<Action<TSuccessArg1>, Action<TErrorArg1, TErrorArg2>> method, Action<TSuccessArg1, TaskCompletionSource<TResult>> successCallback,
	                                                                                Action<TErrorArg1, TErrorArg2, TaskCompletionSource<TResult>> errorCallback)
	{
		var completion = new TaskCompletionSource<TResult>();

		method(Wrap(successCallback.Bind(completion)), Wrap(errorCallback.Bind(completion)));

		return completion.Task;
	}

	public static Task<TResult> Call<TSuccessArg1, TSuccessArg2, TErrorArg1, TResult>(Action<Action<TSuccessArg1, TSuccessArg2>, Action<TErrorArg1>> method,
	                                                                                  Action<TSuccessArg1, TSuccessArg2, TaskCompletionSource<TResult>> successCallback, Action<TErrorArg1, TaskCompletionSource<TResult>> errorCallback)
	{
		var completion = new TaskCompletionSource<TResult>();

		method(Wrap(successCallback.Bind(completion)), Wrap(errorCallback.Bind(completion)));

		return completion.Task;
	}

	public static Task<TResult> Call<TSuccessArg1, TSuccessArg2, TErrorArg1, TErrorArg2, TResult>(Action<Action<TSuccessArg1, TSuccessArg2>, Action<TErrorArg1, TErrorArg2>> method,
	                                                                                               Action<TSuccessArg1, TSuccessArg2, TaskCompletionSource<TResult>> successCallback, Action<TErrorArg1, TErrorArg2, TaskCompletionSource<TResult>> errorCallback)
	{
		var completion = new TaskCompletionSource<TResult>();

		method(Wrap(successCallback.Bind(completion)), Wrap(errorCallback.Bind(completion)));

		return completion.Task;
	}

	public static Task<TResult> Call<TSuccessArg1, TSuccessArg2, TSuccessArg3, TErrorArg1, TResult>(Action<Action<TSuccessArg1, TSuccessArg2, TSuccessArg3>, Action<TErrorArg1>> method,
	                                                                                                 Action<TSuccessArg1,            TSuccessArg2, TSuccessArg3, TaskCompletionSource<TResult>> successCallback, Action<TErrorArg1, TaskCompletionSource<TResult>> errorCallback)
	{
		var completion = new TaskCompletionSource<TResult>();

		method(Wrap(successCallback.Bind(completion)), Wrap(errorCallback.Bind(completion)));

		return completion.Task;
	}

	public static Task<TResult> Call<TSuccessArg1, TSuccessArg2, TSuccessArg3, TErrorArg1, TErrorArg2, TResult>(Action<Action<TSuccessArg1, TSuccessArg2, TSuccessArg3>, Action<TErrorArg1, TErrorArg2>> method,
	                                                                                                            Action<TSuccessArg1,            TSuccessArg2, TSuccessArg3, TaskCompletionSource<TResult>> successCallback, Action<TErrorArg1, TErrorArg2, TaskCompletionSource<TResult>> errorCallback)
	{
		var completion = new TaskCompletionSource<TResult>();

		method(Wrap(successCallback.Bind(completion)), Wrap(errorCallback.Bind(completion)));

		return completion.Task;
	}

	public static Task<TResult> Call<TSuccessArg1, TSuccessArg2, TSuccessArg3, TSuccessArg4, TErrorArg1, TErrorArg2, TResult>(Action<Action<TSuccessArg1, TSuccessArg2, TSuccessArg3, TSuccessArg4>, Action<TErrorArg1, TErrorArg2>> method,
	                                                                                                                          Action<TSuccessArg1,            TSuccessArg2, TSuccessArg3, TSuccessArg4, TaskCompletionSource<TResult>> successCallback, Action<TErrorArg1, TErrorArg2,
		                                                                                                                          TaskCompletionSource<TResult>> errorCallback)
	{
		var completion = new TaskCompletionSource<TResult>();

		method(Wrap(successCallback.Bind(completion)), Wrap(errorCallback.Bind(completion)));

		return completion.Task;
	}


	public static Task<TResult> CallWithStandardError<TSuccessArg1, TSuccessArg2, TResult>(Action<Action<TSuccessArg1, TSuccessArg2>, Action<ErrorReport>> method, Action<TSuccessArg1, TSuccessArg2, TaskCompletionSource<TResult>> successCallback,
	                                                                                       Action<ErrorReport, TaskCompletionSource<TResult>> errorCallback = null)
	{
		return Call(method, successCallback, errorCallback ?? StandardErrorCallback);
	}

	public static Task<TResult> CallWithStandardError<TSuccessArg1, TSuccessArg2, TSuccessArg3, TResult>(Action<Action<TSuccessArg1, TSuccessArg2, TSuccessArg3>, Action<ErrorReport>> method,
	                                                                                                      Action<TSuccessArg1,            TSuccessArg2, TSuccessArg3, TaskCompletionSource<TResult>> successCallback, Action<ErrorReport, TaskCompletionSource<TResult>> errorCallback = null)
	{
		return Call(method, successCallback, errorCallback ?? StandardErrorCallback);
	}

	public static Task<TResult> CallWithStandardError<TSuccessArg1, TResult>(Action<Action<TSuccessArg1>, Action<DeviceCommand, ErrorReport>> method, Action<TSuccessArg1, TaskCompletionSource<TResult>> successCallback,
	                                                                         Action<DeviceCommand, ErrorReport, TaskCompletionSource<TResult>> errorCallback = null)
	{
		return Call(method, successCallback, errorCallback ?? StandardErrorCallback);
	}

	public static Task<TResult> CallWithStandardError<TSuccessArg1, TSuccessArg2, TResult>(Action<Action<TSuccessArg1, TSuccessArg2>, Action<DeviceCommand, ErrorReport>> method, Action<TSuccessArg1, TSuccessArg2, TaskCompletionSource<TResult>> successCallback,
	                                                                                       Action<DeviceCommand, ErrorReport, TaskCompletionSource<TResult>> errorCallback = null)
	{
		return Call(method, successCallback, errorCallback ?? StandardErrorCallback);
	}

	public static Task<TResult> CallWithStandardError<TSuccessArg1, TSuccessArg2, TSuccessArg3, TResult>(Action<Action<TSuccessArg1, TSuccessArg2, TSuccessArg3>, Action<DeviceCommand, ErrorReport>> method,
	                                                                                                      Action<TSuccessArg1,            TSuccessArg2, TSuccessArg3, TaskCompletionSource<TResult>> successCallback, Action<DeviceCommand, ErrorReport, TaskCompletionSource<TResult>> errorCallback = null)
	{
		return Call(method, successCallback, errorCallback ?? StandardErrorCallback);
	}

	public static Task<TResult> CallWithStandardError<TSuccessArg1, TSuccessArg2, TSuccessArg3, TSuccessArg4, TResult>(
		Action<Action<TSuccessArg1, TSuccessArg2, TSuccessArg3, TSuccessArg4>, Action<DeviceCommand, ErrorReport>> method,
		Action<TSuccessArg1,            TSuccessArg2, TSuccessArg3, TSuccessArg4, TaskCompletionSource<TResult>> successCallback, Action<DeviceCommand, ErrorReport, TaskCompletionSource<TResult>> errorCallback = null)
	{
		return Call(method, successCallback, errorCallback ?? StandardErrorCallback);
	}


	private static void StandardErrorCallback<TResult>(ErrorReport error, TaskCompletionSource<TResult> completion)
	{
		completion.TrySetException(new ErrorException(error));
	}

	private static void StandardErrorCallback<TResult>(DeviceCommand command, ErrorReport error, TaskCompletionSource<TResult> completion)
	{
		completion.TrySetException(new ErrorException(error));
	}


	private static Action<T1> Wrap<T1>(Action<T1> callback)
	{
		return DeviceOperation.ExecuteDelayed(callback).InterceptFailures();
	}

	private static Action<T1, T2> Wrap<T1, T2>(Action<T1, T2> callback)
	{
		return DeviceOperation.ExecuteDelayed(callback).InterceptFailures();
	}

	private static Action<T1, T2, T3> Wrap<T1, T2, T3>(Action<T1, T2, T3> callback)
	{
		return DeviceOperation.ExecuteDelayed(callback).InterceptFailures();
	}

	private static Action<T1, T2, T3, T4> Wrap<T1, T2, T3, T4>(Action<T1, T2, T3, T4> callback)
	{
		return DeviceOperation.ExecuteDelayed(callback).InterceptFailures();
	}

	private static Action<T1, T2, T3, T4, T5> Wrap<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> callback)
	{
		return DeviceOperation.ExecuteDelayed(callback).InterceptFailures();
	}

	private static Action<T1, T2, T3, T4, T5, T6> Wrap<T1, T2, T3, T4, T5, T6>(Action<T1, T2, T3, T4, T5, T6> callback)
	{
		return DeviceOperation.ExecuteDelayed(callback).InterceptFailures();
	}

	private static Action<T1, T2, T3, T4, T5, T6, T7> Wrap<T1, T2, T3, T4, T5, T6, T7>(Action<T1, T2, T3, T4, T5, T6, T7> callback)
	{
		return DeviceOperation.ExecuteDelayed(callback).InterceptFailures();
	}

	private static Action<T1, T2, T3, T4, T5, T6, T7, T8> Wrap<T1, T2, T3, T4, T5, T6, T7, T8>(Action<T1, T2, T3, T4, T5, T6, T7, T8> callback)
	{
		return DeviceOperation.ExecuteDelayed(callback).InterceptFailures();
	}

	private static Action<T1, T2, T3, T4, T5, T6, T7, T8, T9> Wrap<T1, T2, T3, T4, T5, T6, T7, T8, T9>(Action<T1, T2, T3, T4, T5, T6, T7, T8, T9> callback)
	{
		return DeviceOperation.ExecuteDelayed(callback).InterceptFailures();
	}
}
