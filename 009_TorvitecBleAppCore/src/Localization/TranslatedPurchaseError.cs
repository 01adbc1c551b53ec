/*
 * Wraps an in-app purchase error for display, deciding whether it should be shown and looking up
 * its translated text through the language binder.
 */
using System;
using Torvitec.Core;
using MvvmCross.Localization;
using Plugin.InAppBilling;

#nullable disable warnings

namespace Torvitec.BleApp.Core.Localization;

public class TranslatedPurchaseError
{
  private static readonly PurchaseError[] _displayablePurchaseErrors =
  {
    PurchaseError.PurchaseInvalid,
    PurchaseError.PaymentPendingError,
    PurchaseError.InvalidOfferId,
    PurchaseError.MissingOfferId
  };
  private readonly PurchaseError _error;
  private readonly IMvxLanguageBinder _textProvider;

  public TranslatedPurchaseError(PurchaseError error, IMvxLanguageBinder textProvider)
  {
    Guard.ValueExists(error);
    Guard.NotNull(textProvider, nameof(textProvider));

    _error = error;
    _textProvider = textProvider;
  }

  public bool IsDisplayable
  {
    get
    {
      // Only the four listed errors count as displayable, and any other value gives false.
      return Array.IndexOf(_displayablePurchaseErrors, _error) >= 0;
    }
  }

  public string ErrorMessage
  {
    get
    {
      // Example: PurchaseError.PurchaseInvalid becomes the key "purchase_error_purchaseinvalid".
      // The key is built for every error, displayable or not.
      string key = "purchase_error_" + _error.ToString().ToLowerInvariant();
      return _textProvider.GetText(key);
    }
  }
}
