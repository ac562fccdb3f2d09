namespace Core.Db.Models;

/// <summary>
/// Value 1 is not used; OfficerAndSupervisor is 2.
/// </summary>
public enum TaskDeliveryOption
{
    Officer = 0,
    OfficerAndSupervisor = 2,
    /// <summary>
    /// No delivery option applies (supervisors are off); never stored.
    /// </summary>
    None = -1
}
