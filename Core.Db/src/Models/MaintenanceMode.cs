/*
 * A row whose flag says whether maintenance mode is switched on.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class MaintenanceMode
{
    public long Id { get; set; }

    public bool IsMaintenanceMode { get; set; }
}
