/*
 * Holds one device error as a main-group and sub-group code pair plus display texts. The codes are
 * fixed at construction and exposed read-only, while both texts stay settable so a caller can fill
 * them in after creating the object.
 */
#nullable enable
namespace Torvitec.App.Core.DiagnosticModels
{
  public class DeviceError
  {
    private string _mainGroupText;
    private string _subGroupText;
    private int _mainGroupCode;
    private int _subGroupCode;

    public DeviceError(
      int mainGroupCode,
      int subGroupCode,
      string mainGroupText,
      string subGroupText)
    {
      this._mainGroupCode = mainGroupCode;
      this._subGroupCode = subGroupCode;
      this._mainGroupText = mainGroupText;
      this._subGroupText = subGroupText;
    }

    /// <summary>
    /// Leaves both texts null until a caller assigns them, as the error message manager does right
    /// after creating the object.
    /// </summary>
    public DeviceError(int mainGroupCode, int subGroupCode)
    {
      this._mainGroupCode = mainGroupCode;
      this._subGroupCode = subGroupCode;
    }

    public string MainGroupText
    {
      get => this._mainGroupText;
      set => this._mainGroupText = value;
    }

    public string SubGroupText
    {
      get => this._subGroupText;
      set => this._subGroupText = value;
    }

    public int MainGroupCode => this._mainGroupCode;

    public int SubGroupCode => this._subGroupCode;
  }
}
