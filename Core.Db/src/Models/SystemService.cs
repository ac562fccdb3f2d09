/*
 * Tracks a named service's last response time and derives a traffic-light status from how long ago
 * that response was.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class SystemService
    {
        /// <summary>
        /// DatabaseGenerated None, so the caller must supply the id.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        [Required]
        public string Name { get; set; }

        public DateTimeOffset LastResponseTime { get; set; }

        [NotMapped]
        public SystemServiceStatus Status
        {
            get
            {
                var lastUpdate = LastResponseTime;

                // MinValue is treated as no response ever recorded and gives None.
                if(LastResponseTime == DateTimeOffset.MinValue)
                {
                    return SystemServiceStatus.None;
                }
                // This uses local DateTimeOffset.Now. A future LastResponseTime gives negative
                // minutes and so Green, and exactly 2.0 minutes is still Green.
                var elapsed = (DateTimeOffset.Now - lastUpdate);
                var minutes = elapsed.TotalMinutes;
                // 2 minutes or less is Green and 5 minutes or less is Yellow. For example, 3.5
                // minutes gives Yellow and 6 gives Red.
                return minutes <= 2 ? SystemServiceStatus.Green : minutes <= 5 ? SystemServiceStatus.Yellow : SystemServiceStatus.Red;  
            }
        }
    }
}
