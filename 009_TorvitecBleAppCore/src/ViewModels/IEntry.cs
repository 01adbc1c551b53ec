using Torvitec.App.Core.Models;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// A text entry that validates its value and shows an error message when it is invalid.
    /// </summary>
    public interface IEntry : IValidatable
    {
        string Value { get; set; }

        string ErrorMessage { get; }

        bool HasErrorMessage { get; }
    }
}
