/*
 * Builds a single HTML string for an FAQ page from resources embedded in an assembly.
 * Prepare(FaqListParameter) sets the title and creates a resource finder limited to the
 * parameter's assembly. It then hands that finder to Prepare(EmbeddedResourceFinder), which picks
 * a page for the current culture, loads a script and a style sheet, and inlines both into the
 * page. The result is exposed through HtmlString, which stays null until one of the Prepare
 * overloads has run.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Reflection;
using Torvitec.App.Core.ViewModels.ViewModelParameters;
using Torvitec.Core;

namespace Torvitec.App.Core.ViewModels;

public class FaqListViewModel : PageViewModel<FaqListParameter>
{
    private readonly IMvxExtendedNavigationService _navigationService;
    private EmbeddedResourceFinder _resourceFinder;

    private EmbeddedResource _htmlFaqFile;
    private EmbeddedResource _rawJsFile;
    private EmbeddedResource _rawCSSFile;

    private Assembly _assembly;

    private string _twoLetterIsoLanguageName;
    private string _rawJavascript;
    private string _rawCSS;
    public string? HtmlString { get; private set; }

    public FaqListViewModel(IMvxExtendedNavigationService navigationService)
    {
        Guard.NotNull(navigationService, nameof(navigationService));
        _navigationService = navigationService;
    }

    public override void Prepare(FaqListParameter parameter)
    {
        base.Prepare(parameter);
        Guard.NotNull(parameter, nameof(parameter));
        Title = parameter.Title;
        // The finder is scoped to the given assembly, so every resource lookup below searches only
        // that assembly.
        var finder = EmbeddedResource.Finder.InAssembly(parameter.Assembly);
        _assembly = parameter.Assembly;
        Prepare(finder);
    }

    public void Prepare(EmbeddedResourceFinder finder)
    {
        Guard.NotNull(finder, nameof(finder));

        // This must be read before the HTML lookup, which builds its resource name from this
        // value; for a culture such as de-DE it is "de".
        _twoLetterIsoLanguageName = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

        _resourceFinder = finder;
        _htmlFaqFile = GetLocalizedHtmlResource(finder);
        _rawJsFile = GetEmbeddedResourceByFileExtension(finder, "script.js");
        _rawCSSFile = GetEmbeddedResourceByFileExtension(finder, "style.css");

        if (_htmlFaqFile == null
         || _rawJsFile == null
         || _rawCSSFile == null)
        {
            throw new InvalidOperationException("Prepare(FaqListParameter has to be called");
        }
        // Script and style text are read before the HTML because ReadContentFromHtmlFile inlines
        // these two fields into the page.
        _rawJavascript = ReadEmbeddedResourceToString(_rawJsFile);
        _rawCSS = ReadEmbeddedResourceToString(_rawCSSFile);

        ReadContentFromHtmlFile(_htmlFaqFile);
    }

    private EmbeddedResource GetEmbeddedResourceByFileExtension(EmbeddedResourceFinder finder, string fileExtension)
    {
        // Returns the first resource the finder matches for the given name ending. When nothing
        // matches, an InvalidImplementationException is thrown instead of returning null.
        return finder.WithFileExtension(fileExtension).All.FirstOrDefault()
            ?? throw new InvalidImplementationException($"Unable to find an embedded resource with name {fileExtension}.");
    }

    private EmbeddedResource GetLocalizedHtmlResource(EmbeddedResourceFinder finder)
    {
        // With language "de" this looks for index-de.html. If that resource is missing, the lookup
        // throws and the catch falls back to index-en.html; a missing English page is not caught
        // and escapes Prepare.
        var languageDependendResource = $"index-{_twoLetterIsoLanguageName}.html";
        try
        {
            var resource = GetEmbeddedResourceByFileExtension(finder, languageDependendResource);
            return resource;
        }
        catch (InvalidImplementationException)
        {
            languageDependendResource = $"index-en.html";
            var resource = GetEmbeddedResourceByFileExtension(finder, languageDependendResource);
            return resource;
        }

    }
    private void ReadContentFromHtmlFile(EmbeddedResource resource)
    {
        using (var stream = resource.OpenStream())
        {
            var reader = new StreamReader(stream);
            var content = reader.ReadToEnd();
            // Replace swaps every %%JAVASCRIPT%% marker for an inline script element and every
            // %%CSSFILE%% marker for an inline style element, so the finished page needs no
            // separate files.
            HtmlString = content.Replace("%%JAVASCRIPT%%", "<script>" + _rawJavascript + "</script>");
            HtmlString = HtmlString.Replace("%%CSSFILE%%", "<style>" + _rawCSS + "</style>" );
            reader.Close();
            reader.Dispose();
        }
    }

    private string ReadEmbeddedResourceToString(EmbeddedResource resource)
    {
        // The using block closes the stream; StreamReader decodes it as UTF-8 unless a byte order
        // mark indicates another encoding.
        using (var stream = resource.OpenStream())
        {
            var reader = new StreamReader(stream);
            var content = reader.ReadToEnd();
            reader.Close();
            reader.Dispose();
            return content;
        }
    }
}
