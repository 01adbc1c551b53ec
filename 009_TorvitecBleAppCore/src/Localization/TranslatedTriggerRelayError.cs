using Torvitec.Core;
using MvvmCross.Localization;
using SAL.BlueConnect.IO.Router;
using SAL.BlueConnect.IO.Signed;
using System;
using UTIL.StateReportHandling;

namespace Torvitec.BleApp.Core.Localization;

public class TranslatedTriggerRelayError
{
  private readonly IMvxLanguageBinder _languageBinder;

  public TranslatedTriggerRelayError(IMvxLanguageBinder languageBinder)
  {
    Guard.NotNull(languageBinder, nameof(languageBinder));
    _languageBinder = languageBinder;
  }

  public string TitleForError(ErrorReport error)
  {
    // A title exists only for code 400 whose message parses to a router result with a mapped
    // title. Otherwise this returns null, which callers must handle.
    if (
      error.Code == 400
      && Enum.TryParse(error.Message, out IORouterResult ioRouterResult)
      && TitleIdForIORouterResult(ioRouterResult) is string result)
    {
      return _languageBinder.GetText(result);
    }
    return null;
  }

  public string MessageForError(ErrorReport error)
  {
    // Router results are checked first, and only with code 400. A signed notification name is
    // accepted with any code, and anything else falls back to the unknown text.
    if (
      error.Code == 400
      && Enum.TryParse(error.Message, out IORouterResult ioRouterResult))
    {
      return _languageBinder.GetText(MessageIdForIORouterResult(ioRouterResult));
    }
    else if (Enum.TryParse(error.Message, out SignedNotificationType signedNoticationType))
    {
      return _languageBinder.GetText(MessageIdForSignedNotificationType(signedNoticationType));
    }
    else
    {
      return _languageBinder.GetText("error_relay_unknown");
    }
  }

  private string TitleIdForIORouterResult(IORouterResult code)
  {
    return code switch
    {
      IORouterResult.UNREACHEABLE => "error_relay_connection_title",
      IORouterResult.TIMEOUT or IORouterResult.REQUEST_TIMEOUT => "error_relay_timeout_title",
      _ => null
    };
  }

  private string MessageIdForIORouterResult(IORouterResult code)
  {
    return code switch
    {
      IORouterResult.UNREACHEABLE or IORouterResult.SERVER_UNREACHEABLE => "error_relay_connection",
      IORouterResult.TIMEOUT or IORouterResult.REQUEST_TIMEOUT => "error_relay_timeout",
      _ => "error_relay_unknown"
    };
  }

  private string MessageIdForSignedNotificationType(SignedNotificationType code)
  {
    return code switch
    {
      SignedNotificationType.NTC_UnknownCommand => "error_relay_unknown_action",
      SignedNotificationType.NTC_MAXUserReached => "error_relay_max_user",
      SignedNotificationType.NTC_InternalError => "error_relay_internal_error",
      SignedNotificationType.NTC_Failed => "error_relay_failed",
      SignedNotificationType.NTC_AdminKeyInvalid => "error_relay_admin_invalid",
      SignedNotificationType.NTC_UserOrOTkKeyInvalid => "error_relay_user_or_otk_invalid",
      SignedNotificationType.NTC_SecurityVersionMissmatch => "error_relay_security_error",
      SignedNotificationType.NTC_TimeExpired => "error_relay_time_expired",
      SignedNotificationType.NTC_CommandTimeInvalid => "error_relay_time_invalid",
      _ => "error_relay_unknown"
    };
  }
}
