namespace HAL.DbManager.Interfaces
{
    /// <summary>
    /// A <see cref="ACTION"/> is an indication what will happen if data from the desired table will
    /// be deleted or uppdated.
    /// <para><see cref="ACTION.DELETE"/>Action should happen at deletion.</para>
    /// <para><see cref="ACTION.UPDATE"/>Action should happen at update.</para>
    /// <para><see cref="ACTION.NO_ACTION"/>No action should happen.</para>
    /// </summary>
    public enum ACTION
    {
        /// <summary>
        /// Action should happen at deletion.
        /// </summary>
        DELETE,
        /// <summary>
        /// Action should happen at update.
        /// </summary>
        UPDATE,
        /// <summary>
        /// No action should happen.
        /// </summary>
        NO_ACTION
    }
}
