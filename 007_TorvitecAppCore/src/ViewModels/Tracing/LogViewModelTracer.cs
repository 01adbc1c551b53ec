/*
 * Logs at information level when a view model is appearing or disappearing and ignores the other
 * lifecycle events. Each message shows the view model through its string conversion.
 */
using Torvitec.Core;
using Microsoft.Extensions.Logging;
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.ViewModels.Tracing;

public class LogViewModelTracer : BaseViewModelTracer
{
    private readonly ILogger _logger;

    public LogViewModelTracer(ILogger logger)
    {
        // A logger is required at construction.
        Guard.NotNull(logger, nameof(logger));
        _logger = logger;
    }

    public override void OnAppearing(IMvxViewModel viewModel)
    {
        _logger.LogInformation($"ViewModel {viewModel} is appearing");
    }

    public override void OnDisappearing(IMvxViewModel viewModel)
    {
        _logger.LogInformation($"ViewModel {viewModel} is disappearing");
    }
}
