namespace Torvitec.App.Core.ViewModels
{
    /// <summary>
    /// A navigation parameter through which the opened page hands its result back to the page
    /// that opened it.
    /// </summary>
    public abstract class BaseViewModelResultParameter<TResult>
    {
        public delegate void ViewModelResultEventHandler(object sender, TResult result);

        public event ViewModelResultEventHandler ViewModelResultEvent;

        public void RaiseResultEvent(TResult result)
        {
            ViewModelResultEvent?.Invoke(this, result);
        }
    }
}
