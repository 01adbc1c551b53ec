/*
 * Shows a list of package licence entries, sorted by title and read from an embedded JSON
 * resource. Prepare locates the resource matching licenses.json in the parameter's assembly.
 * Initialize then deserializes it and builds one PackageInfoViewModel per entry through a child
 * IoC container, so each view model receives the shared resource finder and its own PackageInfo.
 * The view models go into a collection kept ordered by title, exposed read-only as Packages, and
 * selecting one navigates to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Torvitec.App.Core.Collections;
using Torvitec.App.Core.Exceptions;
using Torvitec.App.Core.LicenseModel;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Reflection;
using Torvitec.App.Core.ViewModels.ViewModelParameters;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.IoC;

namespace Torvitec.App.Core.ViewModels;

public class PackageInfoListViewModel : PageViewModel<PackageInfoListParameter>
{
    /// <summary>
    /// Comparer implementation that performs a comparison of the <see cref="PackageInfoViewModel"/> titles.
    /// </summary>
    private class PackageInfoByTitleComparer : IComparer<PackageInfoViewModel>
    {
        /// <summary>
        /// Compares ordinally while ignoring case, so "apple" and "Apple" compare equal and both
        /// sort before "banana".
        /// </summary>
        public int Compare(PackageInfoViewModel? x, PackageInfoViewModel? y)
        {
            return string.Compare(x.Title, y.Title, StringComparison.OrdinalIgnoreCase);
        }
    }

    private readonly IMvxExtendedNavigationService _navigationService;
    private readonly IMvxIoCProvider _iocProvider;
    private EmbeddedResourceFinder _resourceFinder;
    private EmbeddedResource _overviewFile;

    public ReadOnlyObservableCollection<PackageInfoViewModel> Packages { get; }

    public IMvxAsyncCommand<PackageInfoViewModel> ItemSelectedCommand
    {
        get { return _itemSelectedCommand ?? (_itemSelectedCommand = new MvxAsyncCommand<PackageInfoViewModel>(TriggerItemSelected)); }
    }

    public PackageInfoListViewModel(IMvxExtendedNavigationService navigationService, IMvxIoCProvider iocProvider)
    {
        Guard.NotNull(navigationService, nameof(navigationService));
        Guard.NotNull(iocProvider, nameof(iocProvider));
        _navigationService = navigationService;
        _iocProvider = iocProvider;

        // The read-only wrapper reflects later changes to _packages, so Packages only needs to be
        // assigned once, here.
        Packages = new ReadOnlyObservableCollection<PackageInfoViewModel>(_packages);
    }

    public override void Prepare(PackageInfoListParameter parameter)
    {
        base.Prepare(parameter);
        Guard.NotNull(parameter, nameof(parameter));
        Title = parameter.Title;

        var finder = EmbeddedResource.Finder.InAssembly(parameter.Assembly);
        Prepare(finder);
    }

    public void Prepare(EmbeddedResourceFinder finder)
    {
        Guard.NotNull(finder, nameof(finder));

        _resourceFinder = finder;

        // This only locates the resource; it is read and parsed later in Initialize.
        _overviewFile = GetEmbeddedResourceByFileExtension(finder, "licenses.json");
    }

    private EmbeddedResource GetEmbeddedResourceByFileExtension(EmbeddedResourceFinder finder, string fileExtension)
    {
        return finder.WithFileExtension(fileExtension).All.FirstOrDefault()
            ?? throw new InvalidImplementationException($"Unable to find an embedded resource with name {fileExtension}.");
    }

    public async override Task Initialize()
    {
        if (_overviewFile == null)
        {
            throw new InvalidOperationException("Prepare(PackageInfoListParameter has to be called");
        }

        var overview = await ReadPackageInfoFromResource(_overviewFile).ConfigureAwait(false);

        var packageViewModels = new List<PackageInfoViewModel>(overview.Count);
        // The child container lets the finder and each PackageInfo be registered for construction
        // without placing them in the parent container.
        var childContainer = _iocProvider.CreateChildContainer();
        childContainer.RegisterSingleton<EmbeddedResourceFinder>(_resourceFinder);
        foreach (var packageInfo in overview)
        {
            // Registering the current entry before each construction makes IoCConstruct pass it,
            // together with the shared finder, to the PackageInfoViewModel constructor.
            childContainer.RegisterSingleton<PackageInfo>(packageInfo);
            var viewModel = childContainer.IoCConstruct<PackageInfoViewModel>();
            packageViewModels.Add(viewModel);
        }

        // Clearing first means a repeated Initialize replaces the list rather than appending
        // duplicates. The sorting collection places each added item according to its title.
        _packages.Clear();
        _packages.AddRange(packageViewModels);
    }

    private async Task<PackageInfoOverviewCollection> ReadPackageInfoFromResource(EmbeddedResource resource)
    {
        var streamReader = new StreamReader(resource.OpenStream());
        var content = await streamReader.ReadToEndAsync().ConfigureAwait(false);
        streamReader.Close();
        return JsonSerializer.Deserialize<PackageInfoOverviewCollection>(content);
    }

    private Task TriggerItemSelected(PackageInfoViewModel viewModel)
    {
        Guard.NotNull(viewModel, nameof(viewModel));
        // Navigates to the selected view model instance itself, so the page shown is the one built
        // in Initialize.
        return _navigationService.Navigate(viewModel);
    }

    private readonly SortingObservableCollection<PackageInfoViewModel> _packages = new SortingObservableCollection<PackageInfoViewModel>(new PackageInfoByTitleComparer());

    private IMvxAsyncCommand<PackageInfoViewModel> _itemSelectedCommand;
}
