/*
 * Shows a localized HTML privacy policy together with a switch that stores whether the user
 * approves it. When the view is appearing, it records a screen visit and calls Prepare. Prepare
 * loads the embedded HTML file that matches the current culture's two-letter language, or the
 * English file if there is none, and then asks the approval service for the stored approval state.
 * Changes to ApprovePrivacyPolicy are saved only after ViewAppeared has set a flag. Until then,
 * assignments such as the one made by Prepare only update the bound property. The close command
 * closes this view model through the navigation service.
 */
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Reflection;
using Torvitec.BleApp.Core.Services.Common;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using static Torvitec.Core.Guard;

namespace Torvitec.BleApp.Core.ViewModels;

public class PrivacyPolicyApprovalViewModel : MvxViewModel
{
    private readonly IMvxExtendedNavigationService _navigationService;
    private readonly IPrivacyPolicyApprovalService _privacyPolicyApprovalService;
    private readonly IDataAnalysisService _dataAnalysisService;

    private bool _approvePrivacyPolicy = false;
    /// <summary>
    /// Gates persistence in the ApprovePrivacyPolicy setter: it is false until ViewAppeared runs,
    /// so values set during preparation are not written back to the approval service.
    /// </summary>
    private bool _readyForApprovalChange = false;

    private readonly string _title = Strings.PrivacyDataAgreementTitle;
    private readonly string _privacyPolicyApproveText = Strings.PrivacyDataAgreementActionText;
    private readonly string _closeText = Strings.CommonConfirm;

    private ICommand _closeCommand;

    private Assembly _assembly;
    private string _privacyPolicyText = string.Empty;
    private string _twoLetterIsoLanguageName;

    private EmbeddedResourceFinder _resourceFinder;
    private EmbeddedResource _htmlPrivacyPolicyApprovalFile;

    public PrivacyPolicyApprovalViewModel(IMvxExtendedNavigationService navigationService, IPrivacyPolicyApprovalService privacyPolicyApprovalService, IDataAnalysisService dataAnalysisService)
    {
        Torvitec.Core.Guard.NotNull(navigationService, nameof(navigationService));
        Torvitec.Core.Guard.NotNull(privacyPolicyApprovalService, nameof(privacyPolicyApprovalService));
        Torvitec.Core.Guard.NotNull(dataAnalysisService, nameof(dataAnalysisService));

        _dataAnalysisService = dataAnalysisService;
        _navigationService = navigationService;
        _privacyPolicyApprovalService = privacyPolicyApprovalService;
    }

    public ICommand CloseCommand
    {
        get
        {
            // The command is created on first access and then reused for every later binding.
            return _closeCommand ?? (_closeCommand = new MvxCommand(TriggerClose));
        }
    }

    public string Title
    {
        get
        {
            return _title;
        }
    }

    public string CloseText
    {
        get
        {
            return _closeText;
        }
    }

    public string PrivacyPolicyText
    {
        get
        {
            return _privacyPolicyText;
        }
        set
        {
            SetProperty(ref _privacyPolicyText, value);
        }
    }

    public string PrivacyPolicyApproveText
    {
        get
        {
            return _privacyPolicyApproveText;
        }
    }

    public bool ApprovePrivacyPolicy
    {
        get
        {
            return _approvePrivacyPolicy;
        }
        set
        {
            // The bound value is updated first, so the save below always receives the new value.
            SetProperty(ref _approvePrivacyPolicy, value);

            if (_readyForApprovalChange)
            {
                // The save runs on every set once the flag is true, even if the value did not
                // change. Its task is not awaited and is handed to InterceptFailures instead.
                _privacyPolicyApprovalService.SaveApprovalStateAsync(_approvePrivacyPolicy).InterceptFailures();
            }
        }
    }

    public override void ViewAppearing()
    {
        base.ViewAppearing();

        _dataAnalysisService.CollectScreenVisit(GetType().Name);

        // Both the finder and the assembly field come from CoreProject.Assembly, so the policy
        // HTML must be embedded in that assembly.
        var finder = EmbeddedResource.Finder.InAssembly(CoreProject.Assembly);
        _assembly = CoreProject.Assembly;
        Prepare(finder);
    }

    public override void ViewAppeared()
    {
        base.ViewAppeared();
        _readyForApprovalChange = true;
    }

    /// <summary>
    /// Will be called via ViewAppearing() and prepares the view with the embedded ressources, also checks if the privary policy is already approved
    /// </summary>
    /// <param name="finder">Ressource Finder Interface for finding embedded ressources</param>
    public async void Prepare(EmbeddedResourceFinder finder)
    {
        // Because this method is async void, the caller cannot await it, and an exception thrown
        // here does not reach ViewAppearing.
        Torvitec.Core.Guard.NotNull(finder, nameof(finder));

        // For example, a current culture of "de-DE" yields "de", and the file name searched for
        // becomes "privacy-de.html".
        _twoLetterIsoLanguageName = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        _resourceFinder = finder;
        _htmlPrivacyPolicyApprovalFile = GetLocalizedHtmlResource(finder);

        That<InvalidOperationException>(_htmlPrivacyPolicyApprovalFile != null, "ViewAppearing() has to be called");

        // The stream and the reader are disposed as soon as the whole document has been read into
        // PrivacyPolicyText.
        using (var stream = _htmlPrivacyPolicyApprovalFile.OpenStream())
        using (var streamReader = new StreamReader(stream))
        {
            PrivacyPolicyText = streamReader.ReadToEnd();
        }

        // With ConfigureAwait(false), the assignment that follows is not forced back onto the
        // context that called Prepare.
        var approved = await _privacyPolicyApprovalService
            .IsPrivacyPolicyApproved()
            .ConfigureAwait(false);
        ApprovePrivacyPolicy = approved;
    }

    private EmbeddedResource GetLocalizedHtmlResource(EmbeddedResourceFinder finder)
    {
        // Builds the wanted ending from the language chosen in Prepare, so Prepare must set
        // _twoLetterIsoLanguageName before this runs.
        var fileEnding = $"privacy-{_twoLetterIsoLanguageName}.html";

        try
        {
            return GetEmbeddedResourceByFileExtension(finder, fileEnding);
        }
        catch (InvalidImplementationException)
        {
            // Falls back to English when the localized file is missing. If "privacy-en.html" is
            // also missing, this second lookup throws and the exception propagates out of Prepare.
            fileEnding = "privacy-en.html";
            return GetEmbeddedResourceByFileExtension(finder, fileEnding);
        }
    }

    private EmbeddedResource GetEmbeddedResourceByFileExtension(EmbeddedResourceFinder finder, string fileExtension)
    {
        // Takes the first resource the finder returns for this ending. Any further matches are
        // ignored.
        var resource = finder.WithFileExtension(fileExtension).All.FirstOrDefault();

        if (resource == null)
        {
            // Throwing here, rather than returning null, is what triggers the English fallback in
            // GetLocalizedHtmlResource.
            throw new InvalidImplementationException("Unable to find an embedded resource with name " + fileExtension + ".");
        }

        return resource;
    }

    private void TriggerClose()
    {
        _navigationService.Close(this);
    }
}
