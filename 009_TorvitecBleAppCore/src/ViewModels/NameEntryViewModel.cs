/*
 * A text entry for a string type whose constructor rejects bad text. The entry is valid when an
 * instance of T can be built from Value. IsValid tries that construction and turns a thrown
 * InvalidStringException into ErrorMessage. While an error is showing, each new Value is checked
 * again, so the message updates or clears as the user types.
 */
using Torvitec.App.Core.Models;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Exceptions;
using Torvitec.BleApp.Core.Models;
using Torvitec.Core;
using Torvitec.Core.Linq;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// Text entry for a <see cref="NonemptyString"/> type: valid when an instance of
    /// <typeparamref name="T"/> can be made from the text.
    /// </summary>
    public class NameEntryViewModel<T> : BaseItemViewModel, IEntry, IValidatable
        where T : NonemptyString
    {
        private string _nameValue;
        private string _errorMessage;

        public NameEntryViewModel()
            : this(string.Empty)
        {
        }

        public NameEntryViewModel(string initialNameValue)
        {
            // Null is rejected; the parameterless constructor starts with an empty string.
            Guard.NotNull(initialNameValue, nameof(initialNameValue));
            _nameValue = initialNameValue;
        }

        public string Value
        {
            get => _nameValue;
            set
            {
                SetProperty(ref _nameValue, value);

                // Checked again only once an error shows, so none appears while typing.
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
                // HasErrorMessage depends on this field, so its change is announced only when the
                // message actually changes.
                if (SetProperty(ref _errorMessage, value))
                {
                    RaisePropertyChanged(() => HasErrorMessage);
                }
            }
        }

        /// <summary>
        /// Builds a new instance on each call and throws the same exception IsValid catches, so
        /// callers validate first.
        /// </summary>
        public T GetResult()
            => CreateInstance();

        public bool HasErrorMessage
            => !string.IsNullOrEmpty(_errorMessage);

        public bool IsValid()
        {
            try
            {
                CreateInstance();
                ErrorMessage = null;
            }
            catch (InvalidStringException ex)
            {
                // A message "Invalid address." with hint "Use name@domain." becomes "Invalid
                // address. Use name@domain."; without a hint only the message is used.
                ErrorMessage = ex.ValidityRulesHint.IsNullOrEmpty() ? ex.Message : $"{ex.Message} {ex.ValidityRulesHint}";
            }

            return !HasErrorMessage;
        }

        private T CreateInstance()
        {
            try
            {
                // Calls T's constructor taking one string, Value.
                return (T)Activator.CreateInstance(typeof(T), Value)!;
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Reflection wraps the constructor's exception; unwrapping it lets IsValid catch
                // InvalidStringException directly.
                throw ex.InnerException!;
            }
        }
    }
}
