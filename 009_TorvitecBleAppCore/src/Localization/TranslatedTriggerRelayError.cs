/*
 * Turns a relay error report into translated title and message text. With code 400 the report
 * message is parsed as an IORouterResult name. Otherwise, or when that parse fails, it is parsed
 * as a SignedNotificationType name. Each parsed value maps to a translation key, with the generic
 * unknown key as fallback.
 */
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
    // A title exists only for code 400 with a connection or receive-timeout result. Every other
    // report returns null, so callers must handle a missing title.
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
      IORouterResult.FAILED_TO_CONNECT => "error_relay_connection_title",
      IORouterResult.FAILED_REC_TIMEOUT => "error_relay_timeout_title",
      _ => null
    };
  }

  /// <summary>
  /// FAILED_TO_SEND shares the connection message but has no title of its own.
  /// </summary>
  private string MessageIdForIORouterResult(IORouterResult code)
  {
    return code switch
    {
      IORouterResult.FAILED_TO_CONNECT or IORouterResult.FAILED_TO_SEND => "error_relay_connection",
      IORouterResult.FAILED_REC_TIMEOUT => "error_relay_timeout",
      _ => "error_relay_unknown"
    };
  }

  /// <summary>
  /// Unlisted notification types fall back to the same unknown key as an unparsable message.
  /// </summary>
  private string MessageIdForSignedNotificationType(SignedNotificationType code)
  {
    return code switch
    {
      SignedNotificationType.UNKNOWN_ACTION => "error_relay_unknown_action",
      SignedNotificationType.MAX_USER => "error_relay_max_user",
      SignedNotificationType.INTERNAL_ERROR => "error_relay_internal_error",
      SignedNotificationType.FAILED => "error_relay_failed",
      SignedNotificationType.ADMIN_INVALID => "error_relay_admin_invalid",
      SignedNotificationType.USER_OR_OTK_INVALID => "error_relay_user_or_otk_invalid",
      SignedNotificationType.SECURITY_ERROR => "error_relay_security_error",
      SignedNotificationType.TIME_EXPIRED => "error_relay_time_expired",
      SignedNotificationType.TIME_INVALID => "error_relay_time_invalid",
      _ => "error_relay_unknown"
    };
  }
}
