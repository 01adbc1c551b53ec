/*
 * Validates a name entry by trying to construct T, a ConditionalNonemptyString whose rules depend
 * on a condition value, from the current text and condition. An InvalidStringException from that
 * constructor becomes ErrorMessage, followed by its rules hint when there is one, while a
 * successful construction clears the message. Editing Value or Condition re-validates only while
 * an error is showing. GetResult builds the final T and throws if the input is still invalid.
 */
using Torvitec.App.Core.Models;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.Core;
using Torvitec.Core.Linq;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class ConditionalNameEntryViewModel<T, TCondition> : BaseItemViewModel, IEntry, IValidatable
        where T: ConditionalNonemptyString<TCondition>
    {
        private TCondition _condition;
        private string _nameValue;
        private string _errorMessage;

        public ConditionalNameEntryViewModel()
            : this(string.Empty, default(TCondition))
        {
        }

        public ConditionalNameEntryViewModel(string initialNameValue, TCondition condition)
        {
            Guard.NotNull(initialNameValue, nameof(initialNameValue));
            Guard.NotNull(condition, nameof(condition));
            _nameValue = initialNameValue;
            _condition = condition;
        }

        public TCondition Condition
        {
            get => _condition;
            set
            {
                // A new condition can change whether the unchanged text is valid, so it re-checks
                // the same way Value does.
                SetProperty(ref _condition, value);

                if (HasErrorMessage)
                {
                    IsValid();
                }
            }
        }

        public string Value
        {
            get => _nameValue;
            set
            {
                SetProperty(ref _nameValue, value);

                if (HasErrorMessage)
                {
                    IsValid();
                }
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if(SetProperty(ref _errorMessage, value))
                {
                    RaisePropertyChanged(() => HasErrorMessage);
                }
            }
        }

        public T GetResult()
            => CreateInstance();

        public bool HasErrorMessage
            => !string.IsNullOrEmpty(_errorMessage);

        /// <summary>
        /// Validity is read back from the error message that Validate leaves behind.
        /// </summary>
        public bool IsValid()
        {
            Validate();
            return !HasErrorMessage;
        }

        private void Validate()
        {
            try
            {
                CreateInstance();
                // Null rather than an empty string, but either one makes HasErrorMessage false.
                ErrorMessage = null;
            } catch (InvalidStringException ex)
            {
                // The hint is appended after a single space only when it is present; otherwise the
                // message stands alone.
                if (ex.ValidityRulesHint.IsNullOrEmpty())
                {
                    ErrorMessage = ex.Message;
                } else
                {
                    ErrorMessage =  $"{ex.Message} {ex.ValidityRulesHint}";
                }
            }
        }


        /// <summary>
        /// Reflection needs a public constructor on T that takes the text and then the condition.
        /// Its exceptions arrive wrapped in TargetInvocationException, which is unwrapped so
        /// Validate can catch InvalidStringException directly; any other exception propagates to
        /// the caller.
        /// </summary>
        private T CreateInstance()
        {
            try
            {
                return (T)Activator.CreateInstance(typeof(T), Value, _condition)!;
            } catch (System.Reflection.TargetInvocationException ex)
            {
                throw ex.InnerException!;
            }
        }
    }
}
