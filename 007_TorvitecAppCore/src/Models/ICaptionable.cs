namespace Torvitec.App.Core.Models
{
    /// <summary>
    /// Presentation model provides access to a caption.
    /// </summary>
    public interface ICaptionable
    {
        /// <summary>
        /// The caption.
        /// </summary>
        string Caption { get; }
    }
}
