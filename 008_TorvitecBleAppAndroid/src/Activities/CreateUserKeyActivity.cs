/*
 * Shows a form for creating a user key, with a name field, share-now and share-later buttons, a
 * failure text, a busy indicator and an optional validity window made of a from and to date and
 * time. UpdateViewReferences finds the views. CreateBindings then wires the date and time views to
 * OnClick and binds everything to the view model. Clicking a date or time label or its icon opens
 * a picker dialog, and the picked value is written back into the matching view model property by
 * name through reflection. Dispose removes the click listeners again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;
using Google.Android.Material.TextField;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Android.Fragments;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities;

/// <summary>
/// MvvmCross presents this screen as its own activity, and Exported = false means other apps cannot
/// start it.
/// </summary>
[MvxActivityPresentation]
[Activity(Theme = "@style/AppTheme", Exported = false)]
[Register("eu.torvitec.ast.telnotra.CreateUserKeyActivity")]
public class CreateUserKeyActivity : BindingActivity<CreateUserKeyViewModel>, View.IOnClickListener
{
    protected override int ContentLayout => Resource.Layout.activity_createuserkey;

    protected TextView? FailureLabel { get; set; }
    protected TextInputLayout? KeyNameInputLayout { get; set; }
    protected TextInputEditText? KeyNameInputField { get; set; }
    protected Button? ShareLaterButton { get; set; }
    protected Button? ShareNowButton { get; set; }
    protected ProgressBar? ActivityIndicator { get; set; }

    protected TextView? UsageRestrictionHint { get; set; }

    protected CheckBox? DateRestrictionCheckBox { get; set; }
    protected TextView? ValidFromLabel { get; set; }
    protected TextView? ValidToLabel { get; set; }
    protected TextView? FromDateLabel { get; set; }
    protected TextView? FromTimeLabel { get; set; }
    protected TextView? ToDateLabel { get; set; }
    protected TextView? ToTimeLabel { get; set; }

    protected ImageView? FromDateImage { get; set; }
    protected ImageView? FromTimeImage { get; set; }
    protected ImageView? ToDateImage { get; set; }
    protected ImageView? ToTimeImage { get; set; }

    /// <summary>
    /// These are all the views the time span switch enables or disables: the eight clickable ones
    /// plus the two valid-from/to captions, which have no Enabled binding of their own.
    /// </summary>
    private IEnumerable<View> DateRestrictingViews =>
        ClickableDateRestrictingViews.Union(new[] { ValidFromLabel, ValidToLabel });

    /// <summary>
    /// The four date and time labels and their four icons, and each one opens a picker through
    /// OnClick.
    /// </summary>
    private IEnumerable<View?> ClickableDateRestrictingViews =>
        new View?[] { FromDateLabel, FromTimeLabel, ToDateLabel, ToTimeLabel, FromDateImage, FromTimeImage, ToDateImage, ToTimeImage };

    /// <summary>
    /// The view model drives this one way, so in practice only the setter runs. It switches Enabled
    /// on every view in DateRestrictingViews at once. The four labels also have their own Enabled
    /// bindings, so this setter is what reaches the icons and the two captions.
    /// </summary>
    public bool RestrictTimeSpan
    {
        get => ViewModel.RestrictTimeSpan;
        set
        {
            foreach (var view in DateRestrictingViews)
                view.Enabled = value;
        }
    }

    public CreateUserKeyActivity()
    {
    }

    public CreateUserKeyActivity(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// CreateBindings uses these references for its click listeners and bindings, so they need to
    /// be set before it runs.
    /// </summary>
    protected override void UpdateViewReferences()
    {
        FailureLabel              = FindViewById<TextView>(Resource.Id.text_failure_message);
        KeyNameInputLayout        = FindViewById<TextInputLayout>(Resource.Id.key_name_input);
        KeyNameInputField         = FindViewById<TextInputEditText>(Resource.Id.text_input_key_name);
        ShareLaterButton          = FindViewById<Button>(Resource.Id.button_share_key);
        ShareNowButton            = FindViewById<Button>(Resource.Id.button_share_key_now);
        ActivityIndicator         = FindViewById<ProgressBar>(Resource.Id.activity_indicator);
        UsageRestrictionHint      = FindViewById<TextView>(Resource.Id.restrict_usage_hint);
        DateRestrictionCheckBox   = FindViewById<CheckBox>(Resource.Id.checkbox_restrict_date);
        ValidFromLabel            = FindViewById<TextView>(Resource.Id.validfrom_label);
        ValidToLabel              = FindViewById<TextView>(Resource.Id.validto_label);
        FromDateLabel             = FindViewById<TextView>(Resource.Id.date_from_input);
        FromTimeLabel             = FindViewById<TextView>(Resource.Id.time_from_input);
        ToDateLabel               = FindViewById<TextView>(Resource.Id.date_to_input);
        ToTimeLabel               = FindViewById<TextView>(Resource.Id.time_to_input);
        FromDateImage             = FindViewById<ImageView>(Resource.Id.image_button_from_date);
        FromTimeImage             = FindViewById<ImageView>(Resource.Id.image_button_from_time);
        ToDateImage               = FindViewById<ImageView>(Resource.Id.image_button_to_date);
        ToTimeImage               = FindViewById<ImageView>(Resource.Id.image_button_to_time);
    }

    protected override void CreateBindings()
    {
        SubscribeToClickEvents();

        var bindingSet = this.CreateBindingSet<CreateUserKeyActivity, CreateUserKeyViewModel>(ViewModel);

        bindingSet.Bind(this.SupportActionBar)
                  .For(bar => bar.Title).To(vm => vm.Title);

        // The field's text is tied to the key name entry's value, and the surrounding layout shows
        // that entry's error message.
        bindingSet.Bind(KeyNameInputField)
                  .To(vm => vm.KeyNameEntry.Value);

        bindingSet.Bind(KeyNameInputLayout)
                  .For(nameof(KeyNameInputLayout.Error)).To(vm => vm.KeyNameEntry.ErrorMessage);

        bindingSet.Bind(ShareNowButton)
                  .For(v => v.BindClick())
                  .To(vm => vm.ShareNowCommand);

        bindingSet.Bind(ShareLaterButton)
                  .For(v => v.BindClick())
                  .To(vm => vm.ShareLaterCommand);

        bindingSet.Bind(FailureLabel)
                  .To(vm => vm.FailureMessage);

        bindingSet.Bind(UsageRestrictionHint)
                  .For(v => v.BindVisible())
                  .To(vm => vm.RestrictSingleUsage);

        bindingSet.Bind(DateRestrictionCheckBox)
                  .For(nameof(DateRestrictionCheckBox.Checked)).To(vm => vm.RestrictTimeSpan);

        bindingSet.Bind(FromDateLabel)
                  .To(vm => vm.RestrictFromDate);
        bindingSet.Bind(FromDateLabel)
                  .For(nameof(FromDateLabel.Enabled)).To(vm => vm.RestrictTimeSpan);

        // The time labels format their TimeOnly value with HH:mm, which gives 24-hour form, so
        // 9:30 shows as 09:30 and 14:05 as 14:05.
        bindingSet.Bind(FromTimeLabel)
                  .ByCombining(ValueCombiners.Format, "'{0:HH:mm}'", "RestrictFromTime");

        bindingSet.Bind(FromTimeLabel)
                  .For(nameof(FromTimeLabel.Enabled)).To(vm => vm.RestrictTimeSpan);

        bindingSet.Bind(ToDateLabel)
                  .To(vm => vm.RestrictToDate);
        bindingSet.Bind(ToDateLabel)
                  .For(nameof(ToDateLabel.Enabled)).To(vm => vm.RestrictTimeSpan);

        bindingSet.Bind(ToTimeLabel)
                  .ByCombining(ValueCombiners.Format, "'{0:HH:mm}'", "RestrictToTime");

        bindingSet.Bind(ToTimeLabel)
                  .For(nameof(ToTimeLabel.Enabled)).To(vm => vm.RestrictTimeSpan);

        bindingSet.Bind(ActivityIndicator)
                  .For(v => v.BindVisible())
                  .To(vm => vm.Busy);

        // While the view model is busy, the name field and the share-later button are disabled.
        // Share-now also needs InstantSharingAvailable, so it is enabled only when NotBusy and
        // that flag are both true.
        bindingSet.Bind(KeyNameInputField)
                  .For(nameof(KeyNameInputField.Enabled))
                  .ByCombining(ValueCombiners.Not, vm => vm.Busy);

        bindingSet.Bind(ShareLaterButton)
                  .For(nameof(ShareLaterButton.Enabled))
                  .ByCombining(ValueCombiners.Not, vm => vm.Busy);

        bindingSet.Bind(ShareNowButton)
                  .For(nameof(ShareNowButton.Enabled))
                  .ByCombining(ValueCombiners.And, vm => vm.NotBusy, vm => vm.InstantSharingAvailable);

        /// Binding with a 'primitive type' as an intermediary is a workaround due to a bug in earlier version of MvvmCross.
        bindingSet.Bind(this)
                  .For(view => view.RestrictTimeSpan)
                  .To(vm => vm.RestrictTimeSpan)
                  .OneWay();
        
        // None of the bindings above take effect until Apply, so every Bind call has to come
        // before it.
        bindingSet.Apply();

        
    }

    private void SubscribeToClickEvents()
    {
        foreach (var view in ClickableDateRestrictingViews)
            view.SetOnClickListener(this);
    }

    private void UnsubscribeFromClickEvents()
    {
        // This runs from Dispose, when a view's Java peer may already be gone. An
        // ObjectDisposedException for one view is ignored so the remaining views are still
        // cleared, and null views are skipped.
        foreach (var view in ClickableDateRestrictingViews)
            try
            {
                view?.SetOnClickListener(null);
            }
            catch (ObjectDisposedException) { }
    }

    public void OnClick(View? view)
    {
        // Each field has two click targets, its label and its icon, and both open the same picker.
        // A null view or any other id does nothing. The picker task is passed to InterceptFailures
        // and is not awaited here.
        switch (view?.Id)
        {
            case Resource.Id.image_button_from_date:
            case Resource.Id.date_from_input:
                PickDate(nameof(CreateUserKeyViewModel.RestrictFromDate)).InterceptFailures();
                break;
            case Resource.Id.image_button_from_time:
            case Resource.Id.time_from_input:
                PickTime(nameof(CreateUserKeyViewModel.RestrictFromTime)).InterceptFailures();
                break;
            case Resource.Id.image_button_to_date:
            case Resource.Id.date_to_input:
                PickDate(nameof(CreateUserKeyViewModel.RestrictToDate)).InterceptFailures();
                break;
            case Resource.Id.image_button_to_time:
            case Resource.Id.time_to_input:
                PickTime(nameof(CreateUserKeyViewModel.RestrictToTime)).InterceptFailures();
                break;
        }
    }

    private async Task<bool> PickDate(string propertyName)
    {
        // Reads the named view model property as the picker's start value. The property must exist
        // and hold a DateOnly, otherwise the ! or the cast throws.
        var accessor = ViewModel.GetType().GetProperty(propertyName)!;
        var value    = (DateOnly)accessor.GetValue(ViewModel)!;

        DatePickerDialogFragment picker;
        // When the view model reports a restriction for this property, the picker is limited to
        // the range from FromFieldRestriction and ToFieldRestriction. Otherwise it only gets the
        // start value.
        if (ViewModel.PropertyHasRestriction(propertyName))
            picker = new DatePickerDialogFragment(
                value,
                ViewModel.FromFieldRestriction(propertyName),
                ViewModel.ToFieldRestriction(propertyName));
        else
            picker = new DatePickerDialogFragment(value);

        picker.Show(SupportFragmentManager, "picker");

        // Completion delivers the chosen value, which goes back into the same property. If the
        // dialog is canceled, TaskCanceledException leaves the property unchanged and false is
        // returned.
        try
        {
            accessor.SetValue(ViewModel, await picker.Completion.ConfigureAwait(false));
            return true;
        }
        catch (TaskCanceledException)
        {
            return false;
        }
    }

    private async Task<bool> PickTime(string propertyName)
    {
        var accessor = ViewModel.GetType().GetProperty(propertyName)!;
        var value    = (TimeOnly)accessor.GetValue(ViewModel)!;

        // Follows the same flow as PickDate, but for a TimeOnly property and with no range limit.
        var picker = new TimePickerDialogFragment(value);
        picker.Show(SupportFragmentManager, "picker");

        try
        {
            accessor.SetValue(ViewModel, await picker.Completion.ConfigureAwait(false));
            return true;
        }
        catch (TaskCanceledException)
        {
            return false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        // The listeners are cleared before the base dispose, so the views stop pointing back to
        // this activity.
        UnsubscribeFromClickEvents();

        base.Dispose(disposing);
    }
}
