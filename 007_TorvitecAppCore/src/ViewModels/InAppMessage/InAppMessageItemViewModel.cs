/*
 * Wraps one in-app message model for a list row. The constructor picks the preview text once. The
 * IsRead property writes through to the model and raises a change notification only when the value
 * differs. The detail command navigates to the detail page with a parameter built from the model.
 * Equality and hashing defer to the wrapped model, so two item view models count as equal when
 * their models compare equal with the model type's == operator.
 */
using System;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.Models.InAppMessage;
using Torvitec.App.Core.Models.ViewModelParameters;
using Torvitec.App.Core.Navigation;
using Torvitec.Core;
using MvvmCross.Commands;

namespace Torvitec.App.Core.ViewModels.InAppMessage
{
public class InAppMessageItemViewModel : BaseItemViewModel, IEquatable<InAppMessageItemViewModel>
{
  private readonly InAppMessageModel _inAppMessageModel;
  private ICommand _showItemDetailsCommand;
  private readonly IMvxExtendedNavigationService _navigationService;

  public string Title => this._inAppMessageModel.Title;

  public string Text { get; set; }

  public InAppMessageType Type => this._inAppMessageModel.Type;

  public DateTime TimeStamp => this._inAppMessageModel.BackendCreationTimestamp;

  public InAppMessageModel InAppMessage => this._inAppMessageModel;

  /// <summary>
  /// Created on first read and reused afterwards, so bindings always see the same command instance.
  /// </summary>
  public ICommand ShowItemDetailsCommand => this._showItemDetailsCommand ?? (this._showItemDetailsCommand = (ICommand) new MvxAsyncCommand(new Func<Task>(this.TriggerShowItemDetails), (Func<bool>) null, false));

  public bool IsRead
  {
    get => this._inAppMessageModel.IsRead;
    set
    {
      if (this._inAppMessageModel.IsRead == value)
        return;
      this._inAppMessageModel.IsRead = value;
      this.RaisePropertyChanged<bool>((Expression<Func<bool>>) (() => this.IsRead));
    }
  }

  public InAppMessageItemViewModel(
    InAppMessageModel inAppMessageModel,
    IMvxExtendedNavigationService mvxNavigationService)
  {
    Guard.NotNull((object) mvxNavigationService, nameof (mvxNavigationService), (string) null);
    Guard.NotNull((object) inAppMessageModel, nameof (inAppMessageModel), (string) null);
    this._inAppMessageModel = inAppMessageModel;
    this._navigationService = mvxNavigationService;
    // For HTML texts, only the first <b>...</b> span is shown as the preview; for "<html><b>Door
    // open</b>...</html>" it shows "Door open". The "<html>" check and the bold pattern both
    // ignore case. Without a match, the whole text is shown.
    if (this._inAppMessageModel.Text.ToLower().Contains("<html>"))
    {
      Match match = new Regex("(?:<b>)(.*?)(?:<\\/b>)", RegexOptions.IgnoreCase).Match(this._inAppMessageModel.Text);
      this.Text = match.Success ? match.Groups[1].Captures[0].Value : this._inAppMessageModel.Text;
    }
    else
      this.Text = this._inAppMessageModel.Text;
    this.RaiseAllPropertiesChanged();
  }

  private async Task TriggerShowItemDetails()
  {
    InAppMessageParameter parameter = new InAppMessageParameter(this._inAppMessageModel);
    await this._navigationService.Navigate<InAppMessageDetailViewModel, InAppMessageParameter>(parameter).ConfigureAwait(false);
  }

  bool IEquatable<InAppMessageItemViewModel>.Equals(
    InAppMessageItemViewModel other)
  {
    // A null other is never equal. Otherwise equality rests on the two wrapped models.
    return !((object) other == null) && this.InAppMessage == other.InAppMessage;
  }

  public override bool Equals(object obj) => obj is InAppMessageItemViewModel other && ((IEquatable<InAppMessageItemViewModel>) this).Equals(other);

  /// <summary>
  /// Uses the model's hash so that hashing agrees with the model-based Equals.
  /// </summary>
  public override int GetHashCode() => this.InAppMessage.GetHashCode();

  public static bool operator ==(InAppMessageItemViewModel x, InAppMessageItemViewModel y) => (object) x != null && x.Equals((object) y);

  public static bool operator !=(InAppMessageItemViewModel x, InAppMessageItemViewModel y) => (object) x != null && !(x == y);
}
}
