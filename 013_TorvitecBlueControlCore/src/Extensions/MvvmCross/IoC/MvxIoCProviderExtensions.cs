using Torvitec.Core;
using MvvmCross.IoC;

namespace Torvitec.BlueControl.Core.Extensions.MvvmCross.IoC
{
    public static class MvxIoCProviderExtensions
    {
        /// <summary>
        ///   Create a child container, allowing registering additional services
        ///   in the context of the child container.
        /// </summary>
        /// <param name="provider">
        ///   The <see cref="IMvxIoCProvider"/> to create the container from.
        /// </param>
        /// <param name="register">
        ///   A function that registers services in the child container.
        /// </param>
        /// <returns>
        ///   The child container identified by <see cref="IMvxIoCProvider"/>.
        /// </returns>
        public static IMvxIoCProvider CreateChildContainer(this IMvxIoCProvider provider, Action<IMvxIoCProvider> register)
        {
            Guard.NotNull(provider, nameof(provider));
            Guard.NotNull(register, nameof(register));

            // The child starts from the parent's registrations; services registered below stay in
            // the child and do not reach the parent.
            var container = provider.CreateChildContainer();
            register(container);

            // Registration runs before the container is handed out, so callers never see it half
            // set up.
            return container;
        }
    }
}
