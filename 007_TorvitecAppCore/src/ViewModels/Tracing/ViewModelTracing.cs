/*
 * Process-wide tracer setting; when it is unset or set to null, the next read creates and keeps an
 * empty tracer.
 */
namespace Torvitec.App.Core.ViewModels.Tracing;

public static class ViewModelTracing
{
    private static IViewModelTracer? _currentTracer;

    public static IViewModelTracer CurrentTracer
    {
        get => _currentTracer ?? (_currentTracer = new EmptyViewModelTracer());
        set => _currentTracer = value;
    }
}
