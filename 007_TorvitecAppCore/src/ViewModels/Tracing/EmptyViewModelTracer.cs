/*
 * Tracer that keeps every inherited no-op hook; ViewModelTracing falls back to it.
 */
namespace Torvitec.App.Core.ViewModels.Tracing;

public class EmptyViewModelTracer : BaseViewModelTracer
{
}
