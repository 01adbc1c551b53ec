using System;
using MvvmCross.ViewModels;

namespace Torvitec.App.Core.ViewModels
{
    /// <summary>
    /// Base of the view models shown as items of a list; subclasses release what they hold in
    /// Dispose(bool).
    /// </summary>
    public abstract class BaseItemViewModel : MvxNotifyPropertyChanged, IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
