/*
 * Validates one text value against two name types at once, for input that must be exactly one of
 * two kinds. Value copies every edit into both NameEntryViewModel instances. IsValid accepts the
 * text only when exactly one of the two entries accepts it, and otherwise sets a single combined
 * error message.
 */
using Torvitec.App.Core.Models;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class CombinedEntriesViewModel<F, S> : BaseItemViewModel, IEntry, IValidatable
        where F: NonemptyString
        where S: NonemptyString
    {
        private string _value;
        private string _errorMessage;

        public NameEntryViewModel<F> FirstEntry { get; }
        public NameEntryViewModel<S> SecondEntry { get; }

        public CombinedEntriesViewModel()
            : this(string.Empty)
        {
        }

        public CombinedEntriesViewModel(string initialValue)
        {
            Guard.NotNull(initialValue, nameof(initialValue));

            FirstEntry = new NameEntryViewModel<F>(initialValue);
            SecondEntry = new NameEntryViewModel<S>(initialValue);

            _value = initialValue;
        }

        public string Value
        {
            get => _value;
            set
            {
                SetProperty(ref _value, value);

                // Both entries always hold the same text as Value. Once an error is showing, each
                // edit re-validates, so the message clears as soon as the input becomes
                // acceptable.
                FirstEntry.Value = value;
                SecondEntry.Value = value;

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

        public bool HasErrorMessage
            => !string.IsNullOrEmpty(ErrorMessage);

        public bool IsValid()
        {
            // The XOR makes the text valid only when exactly one entry accepts it; if both or
            // neither accept it, the error is set. On success an empty string is stored, which
            // makes HasErrorMessage false.
            var isValid = IsEntryValid(FirstEntry) ^ IsEntryValid(SecondEntry);
            ErrorMessage = isValid ? string.Empty : Strings.InvalidEmailAndPhoneError;

            return isValid;
        }

        /// <summary>
        /// Any exception thrown while an entry validates counts as invalid instead of escaping
        /// IsValid.
        /// </summary>
        private bool IsEntryValid(IEntry entry)
        {
            try
            {
                return entry.IsValid();
            } catch (Exception)
            {
                return false;
            }
        }
    }
}
