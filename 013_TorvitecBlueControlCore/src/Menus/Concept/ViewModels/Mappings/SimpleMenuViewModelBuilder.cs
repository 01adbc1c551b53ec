/*
 * Base for builders whose whole job is having the container construct a view model of type T,
 * exposed as Result.
 */
using MvvmCross.IoC;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels.Mappings
{
    public abstract class SimpleMenuViewModelBuilder<T> : IViewModelBuilder<T> where T : class
    {
        protected SimpleMenuViewModelBuilder(IMvxIoCProvider iocProvider, Menu menu)
        {
            Result = iocProvider.IoCConstruct<T>();
        }

        public T Result { get; }
    }

}
