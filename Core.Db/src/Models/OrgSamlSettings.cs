/*
 * SAML sign-in settings for one organization; the primary key is also the foreign key to
 * Organization, so each organization can have at most one settings row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using System.Text.Json.Serialization;
using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class OrgSamlSettings
    {
        [Key]
        [ForeignKey("Organization")]
        public long ID { get; set; }

        public bool IsEnabled { get; set; }

        public string? Name { get; set; }
        public string? XmlConfig { get; set; }

        public bool IsActiveDirectory { get; set; }
        public string? LoginLink { get; set; }
        /// <summary>
        /// Capped at 450 characters so the column can carry a unique index; no two rows may hold
        /// the same alias.
        /// </summary>
        [MaxLength(450)]
        [Index("OrgAliasIndex", IsUnique = true)]
        public string? OrgAlias { get; set; }

        /// <summary>
        /// Excluded from JSON because OrganizationBase.SamlSettings points back here, and
        /// serializing both directions would loop.
        /// </summary>
        [ForeignKey("ID")]
        [JsonIgnore]
        public Organization? Organization { get; set; }
    }
}
