/*
 * Returns the assembly that holds this code, found through typeof on this class.
 */
using System.Reflection;

namespace Torvitec.App.Core
{
    public static class Project
    {
        public static Assembly Assembly => typeof(Project).Assembly;
    }
}
