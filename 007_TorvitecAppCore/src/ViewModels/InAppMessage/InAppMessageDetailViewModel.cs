/*
 * Page model for the detail view of one in-app message. Prepare takes the message from the
 * navigation parameter and sets the page title. It then starts marking the message as read through
 * the message service without waiting for the save to finish. The bound properties read straight
 * from that message, so Prepare must run before any of them is read. IsHtmlText depends on finding
 * a URL tag in the text.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Torvitec.App.Core.Models.InAppMessage;
using Torvitec.App.Core.Models.ViewModelParameters;
using Torvitec.App.Core.Services;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.ViewModels.InAppMessage
{
public class InAppMessageDetailViewModel : PageViewModel<InAppMessageParameter>, IMvxViewModel
{
  private InAppMessageModel _inAppMessage;

  public string MessageTitle => this._inAppMessage.Title;

  public string Text => this._inAppMessage.Text;

  public InAppMessageType Type => this._inAppMessage.Type;

  public DateTime TimeStamp => this._inAppMessage.BackendCreationTimestamp;

  public InAppMessageModel InAppMessage => this._inAppMessage;

  /// <summary>
  /// Recomputed on every read by scanning the text again; nothing is cached.
  /// </summary>
  public Uri ExtractedUrl => this.ExtractUrlFromText(this._inAppMessage.Text);

  public bool IsHtmlText => this.ExtractedUrl != (Uri) null;

  private string searchTag = "[URL:";
  private readonly IInAppMessageService _inAppMessageService;
  private string _text;
  private InAppMessageType _type;
  private DateTime _timeStamp;

  public InAppMessageDetailViewModel(IInAppMessageService inAppMessageService)
  {
    Guard.NotNull((object) inAppMessageService, nameof (inAppMessageService), (string) null);
    this._inAppMessageService = inAppMessageService;
  }

  public override void Prepare(InAppMessageParameter parameter)
  {
    Guard.NotNull((object) parameter, nameof (parameter), (string) null);
    this._inAppMessage = parameter.InAppMessage;
    this._text = this._inAppMessage.Text;
    this._type = this._inAppMessage.Type;
    this._timeStamp = this._inAppMessage.BackendCreationTimestamp;
    this.Title = this._inAppMessage.Title;
    // Not awaited, so Prepare returns before the save finishes; InterceptFailures is attached to
    // the returned task.
    this.UpDateInAppMessage().InterceptFailures();
  }

  private async Task UpDateInAppMessage()
  {
    // The flag is changed on the model object itself before the service call, so it stays set even
    // if saving fails.
    this._inAppMessage.IsRead = true;
    await this._inAppMessageService.SaveOrUpdateInAppMessageAsync(this._inAppMessage).ConfigureAwait(false);
  }

  private Uri ExtractUrlFromText(string text)
  {
    // Only the first tag counts. The text between "[URL: " (with one space) and the next "]" must
    // form an absolute URI, or null is returned. A text without the tag yields null.
    Match match = new Regex("\\[URL: (.*?)\\]").Match(text);
    Uri uri;
    return match.Success && Uri.TryCreate(match.Groups[1].Value, UriKind.Absolute, out uri) ? uri : (Uri) null;
  }
}
}
