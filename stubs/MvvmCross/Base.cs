// Stands in for MvvmCross (core): MvvmCross.Base, event args, value conversion helpers and the
// main-thread dispatcher (inline here; a platform's dispatcher posts to its main thread).
using System;
using System.Globalization;
using System.Threading.Tasks;
using MvvmCross.Logging;

namespace MvvmCross.Base
{
    public class MvxValueEventArgs<T> : EventArgs
    {
        public MvxValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public static class MvxCoreExtensions
    {
        public static void DisposeIfDisposable(this object thing)
        {
            (thing as IDisposable)?.Dispose();
        }

        /// <summary>Brings a value to the given type: null gives the type's default, enums and convertibles are converted.</summary>
        public static object MakeSafeValueCore(this Type propertyType, object value)
        {
            if (value == null)
                return propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null;
            if (propertyType.IsInstanceOfType(value))
                return value;

            var targetType = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (targetType.IsInstanceOfType(value))
                return value;
            if (targetType == typeof(string))
                return value.ToString();
            if (targetType.IsEnum)
                return value is string text
                    ? Enum.Parse(targetType, text, true)
                    : Enum.ToObject(targetType, value);
            return Convert.ChangeType(value, targetType, CultureInfo.CurrentCulture);
        }
    }

    public interface IMvxMainThreadAsyncDispatcher
    {
        bool IsOnMainThread { get; }
        Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);
        Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true);
    }

    /// <summary>
    /// Runs the work on the main thread: at once when the caller is on it, else through
    /// RequestMainThreadAction, which a platform's dispatcher posts to its main thread (without
    /// one, every thread counts as the main thread). Masked exceptions are logged, not thrown.
    /// </summary>
    public class MvxMainThreadAsyncDispatcher : IMvxMainThreadAsyncDispatcher
    {
        public virtual bool IsOnMainThread => true;

        public virtual bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            action();
            return true;
        }

        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
            => ExecuteOnMainThreadAsync(() =>
            {
                action();
                return Task.CompletedTask;
            }, maskExceptions);

        public async Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
        {
            try
            {
                if (IsOnMainThread)
                {
                    await action().ConfigureAwait(false);
                    return;
                }
                var completion = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
                RequestMainThreadAction(() =>
                {
                    try { completion.SetResult(action()); }
                    catch (Exception exception) { completion.SetException(exception); }
                }, false);
                await (await completion.Task.ConfigureAwait(false)).ConfigureAwait(false);
            }
            catch (Exception exception) when (maskExceptions)
            {
                LogMasked(exception);
            }
        }

        private static void LogMasked(Exception exception)
        {
            if (Mvx.IoCProvider?.TryResolve<IMvxLogProvider>(out var logProvider) == true)
                logProvider.GetLogFor<MvxMainThreadAsyncDispatcher>().ErrorException("Exception masked on the main thread", exception);
        }
    }

    public static class MvxMainThreadDispatcherExtensions
    {
        public static async Task<TResult> ExecuteOnMainThreadAsync<TResult>(this IMvxMainThreadAsyncDispatcher dispatcher, Func<Task<TResult>> action)
        {
            var result = default(TResult);
            await dispatcher.ExecuteOnMainThreadAsync(async () => result = await action().ConfigureAwait(false), false).ConfigureAwait(false);
            return result;
        }
    }
}
