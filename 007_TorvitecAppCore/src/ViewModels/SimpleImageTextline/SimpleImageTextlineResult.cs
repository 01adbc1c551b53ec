/*
 * Identifies the chosen cell by its position in the full list and its text.
 */
namespace Torvitec.App.Core.ViewModels.SimpleImageTextline;

public class SimpleImageTextlineResult
{
    public int Index { get; }
    public string TextResult { get; }

    public SimpleImageTextlineResult(int index, string textResult)
    {
        Index  = index;
        TextResult = textResult;
    }
}
