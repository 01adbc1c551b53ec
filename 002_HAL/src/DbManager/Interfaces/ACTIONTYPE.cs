namespace HAL.DbManager.Interfaces
{
    /// <summary>
    /// This type describes what should happen with the dependent database elements
    /// if the initial element will be uppdated or deleted.
    /// <para><see cref="ACTIONTYPE.CASCADE"/>The action that should at <see cref="ACTION"/> should cascade to the elements on reference table.
    /// <para>For example, if a row is deleted from the referenced table, the corresponding rows in the referenced table will also be deleted.</para></para>
    /// <para><see cref="ACTIONTYPE.NO_ACTION_TYPE"/>No action is specified for the <see cref="ACTION"/>.</para>
    /// <para><see cref="ACTIONTYPE.SET_NULL"/>If an <see cref="ACTION"/> occours, set the value to null.</para>
    /// <para><see cref="ACTIONTYPE.SET_DEFAULT"/>If an <see cref="ACTION"/> occours, set the value to default value.</para>
    /// <para><see cref="ACTIONTYPE.RESTRICT"/>Prohibit any <see cref="ACTION"/> on the reference values as long it is referenced on the foreign table.</para>
    /// <para>For example, if a row is deleted from the referenced table, the corresponding rows in the referenced table will not be deleted or changed.</para>
    /// </summary>
    public enum ACTIONTYPE
    {
        /// <summary>
        /// No action type specified.
        /// </summary>
        NO_ACTION_TYPE,
        /// <summary>
        /// The action that should at <see cref="ACTION"/> should cascade to the elements on reference table.
        /// <para>For example, if a row is deleted from the referenced table, the corresponding rows in the referenced table will also be deleted.</para>
        /// </summary>
        CASCADE,
        /// <summary>
        /// If an <see cref="ACTION"/> occours, set the value to null.
        /// </summary>
        SET_NULL,
        /// <summary>
        /// If an <see cref="ACTION"/> occours, set the value to default value.
        /// </summary>
        SET_DEFAULT,
        /// <summary>
        /// Prohibit any <see cref="ACTION"/> on the reference values as long it is referenced on the foreign table.
        /// <para>For example, if a row is deleted from the referenced table, the corresponding rows in the referenced table will not be deleted or changed.</para>
        /// </summary>
        RESTRICT
    }
}
