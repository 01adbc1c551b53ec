/*
 * Gives access to the assembly that contains the core project's types.
 */
using System.Reflection;

namespace Torvitec.BlueControl.Core
{
    public static class CoreProject
    {
        public static Assembly Assembly => typeof( CoreProject ).Assembly;
    }
}
