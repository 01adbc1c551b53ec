/*
 * Component that initializes itself against an MvvmCross IoC provider.
 */
using MvvmCross.IoC;

namespace Torvitec.App.Core.Setups
{
    public interface IComponentSetup
    {
        void Initialize(IMvxIoCProvider ioc);
    }
}
