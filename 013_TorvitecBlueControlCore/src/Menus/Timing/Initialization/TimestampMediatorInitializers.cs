/*
 * Ready-made initializer sets, each a single shared instance created once for the class. A
 * mediator type left out of a set receives no defaults, and CreateTimeMediatorsCommand then
 * creates no mediator of that type; None therefore leads to no mediators at all.
 */
namespace Torvitec.BlueControl.Core.Menus.Timing.Initialization
{
    public static class TimestampMediatorInitializers
    {
        public static TimestampMediatorInitializer ServiceMaintenance { get; } =
            new TimestampMediatorInitializer()
                .AddInitializerFor<TimeMediator>(
                    new ControlTimestampInitializer())
                .AddInitializerFor<SystemTimeMediator>(
                    new ControlTimestampInitializer());

        /// <summary>
        /// Covers only TimeMediator, so system-time items get no mediator with this set.
        /// </summary>
        public static TimestampMediatorInitializer Template { get; } =
            new TimestampMediatorInitializer()
                .AddInitializerFor<TimeMediator>(
                    new PersistedOrDefaultTimestampInitializer());

        /// <summary>
        /// Covers only SystemTimeMediator, so user time items get no mediator.
        /// </summary>
        public static TimestampMediatorInitializer InitialCommissioning { get; } =
            new TimestampMediatorInitializer()
                .AddInitializerFor<SystemTimeMediator>(
                    new CurrentTimestampInitializer());

        public static TimestampMediatorInitializer InitialCommissioningWithTemplate { get; } =
            new TimestampMediatorInitializer()
                .AddInitializerFor<TimeMediator>(
                    new PersistedOrDefaultTimestampInitializer())
                .AddInitializerFor<SystemTimeMediator>(
                    new CurrentTimestampInitializer());

        public static TimestampMediatorInitializer None { get; } =
            new TimestampMediatorInitializer();
    }
}
