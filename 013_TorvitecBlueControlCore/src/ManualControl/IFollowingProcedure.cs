/*
 * A running procedure whose result arrives through a single completion task.
 */
using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.ManualControl
{
    public interface IFollowingProcedure
    {
        Task<FollowingProcedureResult> Completion { get; }
    }
}
