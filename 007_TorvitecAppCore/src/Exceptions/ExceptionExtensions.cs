using System;
using System.Text;

namespace Torvitec.App.Core.Exceptions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Type and message of the exception and of each inner exception, outermost first, e.g.
        /// "InvalidOperationException: Failed ---> IOException: Disk full".
        /// </summary>
        public static string FullMessage(this Exception exception)
        {
            var builder = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (builder.Length > 0)
                {
                    builder.Append(" ---> ");
                }

                builder.Append(current.GetType().Name).Append(": ").Append(current.Message);
            }

            return builder.ToString();
        }
    }
}
