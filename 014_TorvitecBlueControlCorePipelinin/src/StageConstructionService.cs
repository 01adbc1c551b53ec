using System.Linq;
using Torvitec.Core.Linq;
using MvvmCross.Exceptions;
using MvvmCross.IoC;

namespace Torvitec.BlueControl.Core.Pipelining
{
    /// <summary>
    /// Provides an interface to create a <see cref="IStage"/> instance from an <see cref="IMvxIoCProvider"/>.
    /// </summary>
    public class StageConstructionService : IStageConstructionService
    {
        /// <inheritdoc />
        public IStage Construct<TStage>(IMvxIoCProvider ioCProvider, params object[] arguments) where TStage : class, IStage
        {
            // With no usable arguments this is the caller's own provider; otherwise it is a child
            // container.
            var container = PrepareContainerFor<TStage>(ioCProvider, arguments);

            return container.IoCConstruct<TStage>();
        }

        /// <summary>
        /// Prepares a IoC container to construct a <see cref="IStage"/>.
        /// </summary>
        /// <typeparam name="TStage">The target stage type to construct.</typeparam>
        /// <param name="ioCProvider">The basic IoC provider.</param>
        /// <param name="arguments">The dependencies to construct the <typeparamref name="TStage"/>.</param>
        /// <returns>The IoC provider to construct the <typeparamref name="TStage"/>.</returns>
        private IMvxIoCProvider PrepareContainerFor<TStage>(IMvxIoCProvider ioCProvider, params object[] arguments) where TStage : class
        {
            // Null arguments are dropped, so passing only nulls behaves like passing none.
            arguments = arguments.WhereNotNull().ToArray();

            // If no extra arguments are needed, we just return the parent container
            if (arguments.IsEmpty())
            {
                // Without extra arguments nothing is registered, so the provider is left
                // untouched.
                return ioCProvider;
            }

            // Otherwise we need to create a child container
            var container = ioCProvider.CreateChildContainer();

            // Retrieving the primary constructor
            var constructor = typeof(TStage).GetConstructors().FirstOrDefault();

            if (constructor is null)
            {
                return null;
            }

            // We need to check if we can resolve dependencies, because we were unable to register them.
            foreach (var parameter in constructor.GetParameters())
            {
                var parameterResolved = false;

                var parameterType = parameter.ParameterType;

                // Checking if any argument can be used for the given parameter, and register them.
                foreach (var argument in arguments)
                {
                    // The first assignable argument wins, and one argument can satisfy several
                    // parameters.
                    if (!parameterType.IsInstanceOfType(argument))
                    {
                        continue;
                    }

                    // Registered in the child container only, so the parent provider never sees
                    // these arguments.
                    container.RegisterSingleton(parameterType, argument);
                    parameterResolved = true;

                    break;
                }

                // A required parameter that neither an argument nor the container can satisfy
                // fails here, naming the parameter type and the stage type.
                if (!parameterResolved && !container.TryResolve(parameterType, out _) && !parameter.IsOptional)
                {
                    throw new MvxIoCResolveException(
                        "Could not resolve parameter " + parameter.ParameterType.Name +
                        " for " + typeof(TStage).Name + " in " + GetType().Name + ".");
                }
            }

            return container;
        }
    }
}
