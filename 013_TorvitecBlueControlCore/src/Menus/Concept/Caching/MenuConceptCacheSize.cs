/*
 * Wraps a cache capacity that converts implicitly to and from int, so a plain number such as 5 can
 * be passed as a size and compared directly with a count. No range check is applied. Max uses
 * int.MaxValue, and Default is 1.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept.Caching
{
    public class MenuConceptCacheSize
    {
        private const int DefaultSize = 1;

        public int Size { get; }

        private MenuConceptCacheSize(int size)
        {
            Size = size;
        }

        public static implicit operator int(MenuConceptCacheSize size)
        {
            return size.Size;
        }

        public static implicit operator MenuConceptCacheSize(int size)
        {
            return new MenuConceptCacheSize(size);
        }

        public static MenuConceptCacheSize Exactly(int size)
        {
            return new MenuConceptCacheSize(size);
        }

        public static MenuConceptCacheSize Max => Exactly(int.MaxValue);

        public static MenuConceptCacheSize Default => Exactly(DefaultSize);
    }
}
