/*
 * Base view model that receives its working context through Prepare, stores it, and then calls an
 * overridable hook so subclasses can react once the context is set.
 */
using Torvitec.App.Core.ViewModels;
using System;

namespace Torvitec.BlueControl.Core.Contexts
{
    public abstract class BaseContextAwareViewModel<TContext>
        : PageViewModel<TContext>, IContextAwareViewModel<TContext>
        where TContext : class, IMenuWorkingContext
    {
        public TContext Context { get; private set; }

        public override void Prepare(TContext parameter)
        {
            base.Prepare(parameter);
            Context = parameter;
            OnContextInitialized(Context);
        }

        /// <summary>
        /// Context stays null until Prepare has run, so subclasses call this before they use it.
        /// </summary>
        protected void ThrowIfNoContext()
        {
            if (Context == null)
                throw new InvalidOperationException($"{GetType().Name} has not been prepared with a {typeof(TContext).Name} instance before initializing it");
        }

        protected virtual void OnContextInitialized(TContext context)
        { }
    }
}
