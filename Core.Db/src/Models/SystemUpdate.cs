/*
 * Records one system update: its major, minor and patch version, when it started and finished, and
 * whether it finished.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class SystemUpdate
    {
        /// <summary>
        /// Leaves every property at its default, for example version 0.0.0 and DidUpdateFinish
        /// false.
        /// </summary>
        public SystemUpdate()
        {

        }

        /// <summary>
        /// Sets every property except Id.
        /// </summary>
        public SystemUpdate(int versionMajor, int versionMinor, int versionPatch, DateTimeOffset timeOfUpdate, DateTimeOffset timeUpdateFinished, bool didUpdateFinish)
        {
            VersionMajor = versionMajor;
            VersionMinor = versionMinor;
            VersionPatch = versionPatch;
            TimeOfUpdate = timeOfUpdate;
            TimeUpdateFinished = timeUpdateFinished;
            DidUpdateFinish = didUpdateFinish;
        }

        [Key]
        public long Id { get; set; }
        public int VersionMajor { get; set; }
        public int VersionMinor { get; set; }
        public int VersionPatch { get; set; }
        public DateTimeOffset TimeOfUpdate { get; set; }
        public DateTimeOffset TimeUpdateFinished { get; set; }
        public bool DidUpdateFinish { get; set; }
    }
}
