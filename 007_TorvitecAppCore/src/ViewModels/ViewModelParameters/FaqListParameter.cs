/*
 * Immutable parameter object that pairs an assembly with a title. Both pass through Guard.NotNull
 * in the constructor and are exposed as get-only properties.
 */
using System.Reflection;
using Torvitec.Core;

namespace Torvitec.App.Core.ViewModels.ViewModelParameters
{
  public class FaqListParameter
  {
    public Assembly Assembly { get; }

    public string Title { get; }

    public FaqListParameter(Assembly assembly, string title)
    {
      Guard.NotNull((object) assembly, nameof (assembly), (string) null);
      Guard.NotNull((object) title, nameof (title), (string) null);
      this.Assembly = assembly;
      this.Title = title;
    }
  }
}
