/*
 * Distinguishes two learning trip kinds, position and force.
 */
namespace Torvitec.BleApp.Core.Models
{
    public enum LearningTripType
    {
        POSITION,
        FORCE
    }
}
