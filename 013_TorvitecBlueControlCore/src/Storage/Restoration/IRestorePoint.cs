namespace Torvitec.BlueControl.Core.Storage.Restoration
{
    /// <summary>
    /// A captured state that the <see cref="IRestoreable"/> which created it can restore.
    /// </summary>
    public interface IRestorePoint
    {
    }
}
