using System;

namespace SAL.BlueConnect.API.Devices.Info.ServiceMaintenance.Interfaces
{
    /// <summary>
    /// DDR_INFO_Get_Service_Maintenance_Error_Storage_RES event notification (0x1E BA 0F 9F 01 00)
    /// </summary>
    public struct ServiceErrorStorage : IEquatable<ServiceErrorStorage>
    {
        /// <summary>
        /// Main group error
        /// </summary>
        public Byte MainGroupError { get; set; }
        /// <summary>
        /// Sub group error
        /// </summary>
        public Byte SubGroupError { get; set; }
        /// <summary>
        /// Error category
        /// </summary>
        public Byte ErrorCategory { get; set; }
        /// <summary>
        /// Time stamp
        /// </summary>
        public UInt32 TimeStamp { get; set; }
        /// <summary>
        /// Priority
        /// </summary>
        public Byte Priority { get; set; }

        /// <summary>
        /// Equals generated method.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override Boolean Equals(object obj)
        {
            // A null or any other boxed type returns false here, so the unboxing cast below cannot
            // throw an InvalidCastException.
            if (obj == null || GetType() != obj.GetType())
                return false;
            // This goes through the == operator, so Equals(object), Equals(ServiceErrorStorage)
            // and == always agree, and each compares all five fields. A new field must be added to
            // == to take part in equality.
            return (this == (ServiceErrorStorage)obj);
        }

        /// <summary>
        /// Get hash code.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The runtime's value-type hash is computed from this struct's field values, so equal
            // entries get equal hash codes.
            return base.GetHashCode();
        }

        /// <summary>
        /// Operator equal.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Boolean operator ==(ServiceErrorStorage left, ServiceErrorStorage right) =>
            left.MainGroupError == right.MainGroupError &&
            left.SubGroupError == right.SubGroupError &&
            left.ErrorCategory == right.ErrorCategory &&
            left.TimeStamp == right.TimeStamp &&
            left.Priority == right.Priority;

        /// <summary>
        /// Operator not equal.
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Boolean operator !=(ServiceErrorStorage left, ServiceErrorStorage right) => !(left == right);

        /// <summary>
        /// Equality with another error storage entry.
        /// </summary>
        /// <param name="other">The other error storage entry to compare with.</param>
        /// <returns></returns>
        public bool Equals(ServiceErrorStorage other) { return (this == other); }
    }
}
