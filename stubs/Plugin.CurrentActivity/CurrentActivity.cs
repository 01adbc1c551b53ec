// Stand-in for Plugin.CurrentActivity (CrossCurrentActivity): a plain host; the apps only register
// the instance, no member of it is called.
namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    public class CurrentActivityImplementation : ICurrentActivity
    {
    }
}
