/*
 * Presents one package's licence details for a detail page. The constructor takes the shared
 * resource finder and a PackageInfo, and most properties read straight from that PackageInfo.
 * LicenseText looks up a text or HTML resource named after the licence and reads it again on every
 * access. A command opens the project address in the system browser.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.App.Core.LicenseModel;
using Torvitec.App.Core.Reflection;
using Torvitec.Core;
using MvvmCross.Commands;
using Microsoft.Maui.ApplicationModel;
using System.IO;
using Torvitec.App.Core.Interfaces;

namespace Torvitec.App.Core.ViewModels;

public class PackageInfoViewModel : PageViewModel
{
    private readonly EmbeddedResourceFinder _resourceFinder;
    private IMvxAsyncCommand _openProjectUrlCommand;

    private PackageInfo _packageInfo;
    /// <summary>
    /// Assigning a different instance updates Title and raises change notifications for all
    /// properties, because nearly all of them derive from PackageInfo.
    /// </summary>
    private PackageInfo PackageInfo
    {
        get { return _packageInfo; }
        set
        {
            if (_packageInfo != value)
            {
                _packageInfo = value;
                Title = value.PackageName;
                RaiseAllPropertiesChanged();
            }
        }
    }
    public string Version { get { return PackageInfo.PackageVersion; } }
    public Uri ProjectUrl { get { return PackageInfo.PackageUrl; } }
    public bool HasProjectUrl { get { return ProjectUrl != null; } }

    public string LicenseName { get { return PackageInfo?.LicenseType; }  }
    public Uri LicenseUrl { get { return PackageInfo.LicenseUrl; } }
    public bool HasLicenseUrl { get { return LicenseUrl != null; } }

    public string LicenseText
    {
        get
        {
            // Tries LicenseFilename plus ".txt" first and then ".html". If neither resource
            // exists, the text is an empty string.
            var resructedLicenseFile = _resourceFinder.WithFileExtension(_packageInfo.LicenseFilename + ".txt").All.FirstOrDefault();
            if (resructedLicenseFile == null)
            {
                resructedLicenseFile = _resourceFinder.WithFileExtension(_packageInfo.LicenseFilename + ".html").All.FirstOrDefault();
            }

            if (resructedLicenseFile == null)
            {
                return string.Empty;
            }

            var reader = new StreamReader(resructedLicenseFile?.OpenStream());
            var test = reader.ReadToEnd();
            reader.Close();

            return test;
        }
    }

    public bool IsHtmlLicenseText
    {
        get
        {
            var text = LicenseText;
            // Returns true for text such as <html>...</html>, which contains both markers. Plain
            // licence text without them returns false.
            return text.Contains("html") && text.Contains("/html");
        }
    }

    public IMvxAsyncCommand OpenProjectUrlCommand
    {
        get { return _openProjectUrlCommand ?? (_openProjectUrlCommand = new MvxAsyncCommand(TriggerOpenProjectUrl)); }
    }

    public PackageInfoViewModel(EmbeddedResourceFinder resourceFinder, PackageInfo packageInfo)
    {
        Guard.NotNull(resourceFinder, nameof(resourceFinder));
        Guard.NotNull(packageInfo, nameof(packageInfo));
        _resourceFinder = resourceFinder;
        _packageInfo = packageInfo;
        Title = packageInfo?.PackageName;
    }

    private async Task TriggerOpenProjectUrl()
    {
        try
        {
            // Any exception from opening the browser is swallowed, so the command completes
            // without an error.
            await Browser.OpenAsync(ProjectUrl).ConfigureAwait(false);
        }
        catch (Exception)
        {
            //ignored
        }
    }
}
