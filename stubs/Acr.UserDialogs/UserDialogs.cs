// Stand-in for Acr.UserDialogs (dialog types and IUserDialogs): nothing is rendered; every dialog is
// written to the console. A question (confirm, prompt, action sheet) reads its answer from standard
// input and is cancelled at its end (EOF). Confirm: the OK text, "y", "yes" or "ok" confirms, any
// other line cancels. Prompt: the line is the text, an empty line keeps the given text. Action
// sheet: the number of an entry picks it, anything else cancels.
using System.Drawing;

namespace Acr.UserDialogs
{
    public enum MaskType { Black }

    public enum InputType { Default, Email, Name, Number, DecimalNumber, NumericPassword, Password, Phone, Url }

    public enum ToastPosition { Bottom, Top }

    public class AlertConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";
        public static int? DefaultAndroidStyleId { get; set; }

        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = DefaultOkText;
        public int? AndroidStyleId { get; set; } = DefaultAndroidStyleId;
        public Action OnAction { get; set; }
    }

    public class ConfirmConfig
    {
        public static string DefaultYes { get; set; } = "Yes";
        public static string DefaultNo { get; set; } = "No";
        public static string DefaultOkText { get; set; } = "Ok";
        public static string DefaultCancelText { get; set; } = "Cancel";
        public static int? DefaultAndroidStyleId { get; set; }

        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = DefaultOkText;
        public string CancelText { get; set; } = DefaultCancelText;
        public int? AndroidStyleId { get; set; } = DefaultAndroidStyleId;
        public Action<bool> OnAction { get; set; }

        public ConfirmConfig SetMessage(string message) { Message = message; return this; }
        public ConfirmConfig SetOkText(string text) { OkText = text; return this; }
        public ConfirmConfig SetCancelText(string text) { CancelText = text; return this; }
        public ConfirmConfig SetAction(Action<bool> action) { OnAction = action; return this; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
        public string Value => Text;
    }

    public class PromptTextChangedArgs
    {
        public string Value { get; set; }
        public bool IsValid { get; set; } = true;
    }

    public class PromptConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";
        public static string DefaultCancelText { get; set; } = "Cancel";
        public static int? DefaultAndroidStyleId { get; set; }

        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = DefaultOkText;
        public string CancelText { get; set; } = DefaultCancelText;
        public string Placeholder { get; set; }
        public string Text { get; set; }
        public InputType InputType { get; set; }
        public bool IsCancellable { get; set; } = true;
        public int? AndroidStyleId { get; set; } = DefaultAndroidStyleId;
        public Action<PromptResult> OnAction { get; set; }
        public Action<PromptTextChangedArgs> OnTextChanged { get; set; }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null)
        {
            Text = text;
            Action = action;
        }

        public string Text { get; }
        public Action Action { get; }
    }

    public class ActionSheetConfig
    {
        public static string DefaultCancelText { get; set; } = "Cancel";
        public static int? DefaultAndroidStyleId { get; set; }

        public string Title { get; set; }
        public IList<ActionSheetOption> Options { get; } = new List<ActionSheetOption>();
        public ActionSheetOption Destructive { get; set; }
        public int? AndroidStyleId { get; set; } = DefaultAndroidStyleId;

        public ActionSheetConfig SetTitle(string title) { Title = title; return this; }
        public ActionSheetConfig SetDestructive(string text = null, Action action = null) { Destructive = new ActionSheetOption(text, action); return this; }
        public ActionSheetConfig Add(string text, Action action = null, string itemIcon = null) { Options.Add(new ActionSheetOption(text, action)); return this; }
    }

    public class ToastAction
    {
        public string Text { get; set; }
        public Color? TextColor { get; set; }
        public Action Action { get; set; }
    }

    public class ToastConfig
    {
        public ToastConfig(string message) => Message = message;

        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
        public Color? BackgroundColor { get; set; }
        public ToastPosition Position { get; set; }
        public ToastAction Action { get; set; }
    }

    public class ProgressDialogConfig
    {
        public static string DefaultCancelText { get; set; } = "Cancel";

        public string Title { get; set; }
        public bool IsDeterministic { get; set; }
        public MaskType? MaskType { get; set; }
        public string CancelText { get; set; } = DefaultCancelText;
        public Action OnCancel { get; set; }
        public bool AutoShow { get; set; } = true;
    }

    public static class DatePromptConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";
        public static string DefaultCancelText { get; set; } = "Cancel";
    }

    public static class TimePromptConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";
        public static string DefaultCancelText { get; set; } = "Cancel";
    }

    public static class LoginConfig
    {
        public static string DefaultOkText { get; set; } = "Ok";
        public static string DefaultCancelText { get; set; } = "Cancel";
        public static int? DefaultAndroidStyleId { get; set; }
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        int PercentComplete { get; set; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        IDisposable Alert(AlertConfig config);
        Task AlertAsync(string message, string title = null, string okText = null);
        Task AlertAsync(AlertConfig config);
        IDisposable Confirm(ConfirmConfig config);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        Task<bool> ConfirmAsync(ConfirmConfig config);
        IDisposable Prompt(PromptConfig config);
        Task<PromptResult> PromptAsync(PromptConfig config);
        IDisposable ActionSheet(ActionSheetConfig config);
        IDisposable Toast(string message, TimeSpan? dismissTimer = null);
        IDisposable Toast(ToastConfig config);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IProgressDialog Progress(ProgressDialogConfig config);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public class DisposableAction : IDisposable
    {
        private Action _action;

        public DisposableAction(Action action) => _action = action;

        public void Dispose() => Interlocked.Exchange(ref _action, null)?.Invoke();
    }

    /// <summary>A progress or loading dialog written to the console when shown.</summary>
    public class ConsoleProgressDialog : IProgressDialog
    {
        private readonly ProgressDialogConfig _config;

        public ConsoleProgressDialog(ProgressDialogConfig config) => _config = config;

        public string Title { get => _config.Title; set => _config.Title = value; }
        /// <summary>
        /// Setting it writes nothing, while the library's dialog redraws its progress bar; Hide
        /// also writes nothing, and OnCancel is never called because no cancel button exists.
        /// </summary>
        public int PercentComplete { get; set; }
        public bool IsShowing { get; private set; }

        public void Show()
        {
            IsShowing = true;
            AbstractUserDialogs.Write(_config.IsDeterministic ? "Progress" : "Loading", Title, null);
        }

        public void Hide() => IsShowing = false;

        public void Dispose() => Hide();
    }

    /// <summary>The dialogs on the console; the async forms go through the callback forms.</summary>
    public abstract class AbstractUserDialogs : IUserDialogs
    {
        private IProgressDialog _loading;

        internal static void Write(string kind, string title, string message) => Android.App.ConsoleDialog.Write(kind, title, message);

        /// <summary>Writes the dialog and the choices, then reads one line of standard input (null at its end).</summary>
        protected static string Ask(string kind, string title, string message, string choices) => Android.App.ConsoleDialog.Ask(kind, title, message, choices);

        public virtual IDisposable Alert(string message, string title = null, string okText = null) =>
            Alert(new AlertConfig { Message = message, Title = title, OkText = okText ?? AlertConfig.DefaultOkText });

        /// <summary>
        /// OnAction runs straight after the text is written, so AlertAsync completes at once; the
        /// library calls it only when the user taps OK.
        /// </summary>
        public virtual IDisposable Alert(AlertConfig config)
        {
            Write("Alert", config.Title, config.Message);
            config.OnAction?.Invoke();
            // Disposing this handle does nothing here, as with every dialog in this stub; the
            // library's handle dismisses the open dialog.
            return new DisposableAction(() => { });
        }

        public Task AlertAsync(string message, string title = null, string okText = null) =>
            AlertAsync(new AlertConfig { Message = message, Title = title, OkText = okText ?? AlertConfig.DefaultOkText });

        public Task AlertAsync(AlertConfig config)
        {
            var action = config.OnAction;
            return Answer<object>(_ => action?.Invoke(), a => config.OnAction = () => a(null), () => Alert(config));
        }

        /// <summary>
        /// The call blocks on standard input before returning, whereas the library returns at once
        /// and calls OnAction later from the dialog's buttons.
        /// </summary>
        public virtual IDisposable Confirm(ConfirmConfig config)
        {
            var answer = Ask("Confirm", config.Title, config.Message, $"{config.OkText} / {config.CancelText}?")?.Trim();
            var ok = answer != null && new[] { config.OkText, "y", "yes", "ok" }.Contains(answer, StringComparer.OrdinalIgnoreCase);
            config.OnAction?.Invoke(ok);
            return new DisposableAction(() => { });
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null) =>
            ConfirmAsync(new ConfirmConfig
            {
                Message = message,
                Title = title,
                OkText = okText ?? ConfirmConfig.DefaultOkText,
                CancelText = cancelText ?? ConfirmConfig.DefaultCancelText
            });

        public Task<bool> ConfirmAsync(ConfirmConfig config) => Answer<bool>(config.OnAction, a => config.OnAction = a, () => Confirm(config));

        /// <summary>Shows the dialog with its action extended to end the task with the answer.</summary>
        private static Task<T> Answer<T>(Action<T> action, Action<Action<T>> setAction, Action show)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            setAction(answer => { action?.Invoke(answer); done.TrySetResult(answer); });
            show();
            return done.Task;
        }

        /// <summary>
        /// OnTextChanged is never called and InputType and IsCancellable are ignored, whereas the
        /// library calls OnTextChanged on each edit of the text.
        /// </summary>
        public virtual IDisposable Prompt(PromptConfig config)
        {
            var answer = Ask("Prompt", config.Title, config.Message,
                $"{config.Placeholder} [{config.Text}] ({config.OkText} / end of input: {config.CancelText})".TrimStart());
            config.OnAction?.Invoke(answer == null
                ? new PromptResult(false, config.Text ?? string.Empty)
                : new PromptResult(true, answer.Length == 0 ? config.Text ?? string.Empty : answer));
            return new DisposableAction(() => { });
        }

        public Task<PromptResult> PromptAsync(PromptConfig config) => Answer<PromptResult>(config.OnAction, a => config.OnAction = a, () => Prompt(config));

        /// <summary>
        /// The Destructive entry, when set, is numbered after Options; a line that picks no entry
        /// runs no callback at all.
        /// </summary>
        public virtual IDisposable ActionSheet(ActionSheetConfig config)
        {
            var entries = config.Options.Concat(new[] { config.Destructive }).Where(o => o != null).ToList();
            var answer = Ask("ActionSheet", config.Title, null,
                string.Join("  ", entries.Select((o, i) => $"{i + 1}) {o.Text}")));
            if (int.TryParse(answer, out var number) && number >= 1 && number <= entries.Count)
                entries[number - 1].Action?.Invoke();
            return new DisposableAction(() => { });
        }

        public virtual IDisposable Toast(string message, TimeSpan? dismissTimer = null) =>
            Toast(dismissTimer == null ? new ToastConfig(message) : new ToastConfig(message) { Duration = dismissTimer.Value });

        /// <summary>
        /// Only Message is written; Duration, colours, position and the toast's Action are ignored,
        /// and nothing disappears after a delay as the library's toast does.
        /// </summary>
        public virtual IDisposable Toast(ToastConfig config)
        {
            Write("Toast", null, config.Message);
            return new DisposableAction(() => { });
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) =>
            Progress(new ProgressDialogConfig { Title = title, OnCancel = onCancel, CancelText = cancelText ?? ProgressDialogConfig.DefaultCancelText, AutoShow = show, MaskType = maskType });

        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) =>
            Progress(new ProgressDialogConfig { Title = title, OnCancel = onCancel, CancelText = cancelText ?? ProgressDialogConfig.DefaultCancelText, AutoShow = show, MaskType = maskType, IsDeterministic = true });

        public virtual IProgressDialog Progress(ProgressDialogConfig config)
        {
            var dialog = new ConsoleProgressDialog(config);
            if (config.AutoShow)
                dialog.Show();
            return dialog;
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            _loading?.Dispose();
            _loading = Loading(title, maskType: maskType);
        }

        public void HideLoading() => _loading?.Hide();
    }
}
