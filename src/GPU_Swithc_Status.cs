/*
 * Names the GPU modes a user can pick before switching.
 */
namespace Feature_Manager
{
    /// <summary>
    /// Newer controllers receive the member's int value, counting from zero in declared order.
    /// </summary>
    public enum GPU_Swithc_Status
    {
        Integrated_Both,
        Integrated_MSHybrid,
        Discrete_Off
    }
}
