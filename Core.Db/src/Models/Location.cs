using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using Core.Db.Mongo;
using Toolbelt.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models;

public class Location
{
    [Key]
    public long Id { get; set; }

    [StringLength(200)]
    [Index]
    public string Name { get; set; }

    public bool Active { get; set; }

    /// <summary>
    /// The generated barcode; LegacyBarcode holds any barcode from before, and it is indexed for
    /// lookup.
    /// </summary>
    public Guid Barcode { get; set; }

    [StringLength(200)]
    [Index]
    public string LegacyBarcode { get; set; }

    public long OfficeId { get; set; }

    [ForeignKey("OfficeId")]
    [JsonIgnore]
    public Office Office { get; set; }

    /// <summary>
    /// Not stored; filled only by MapGroups from GroupLocations.
    /// </summary>
    [NotMapped]
    public ICollection<Group> Groups { get; set; }

    public ICollection<GroupLocation> GroupLocations { get; set; } = new List<GroupLocation>();

    /// <summary>
    /// The location's rows of LocationHierarchyView (same Id), which carry its lineage.
    /// </summary>
    public ICollection<Hierarchy> Hierarchies { get; set; }

    //The Id of the immediate parent Location.
    public long? ParentId { get; set; }
    public Location Parent { get; set; }

    /// <summary>
    /// Stored flag, not computed from children, so it must be kept up to date when children are
    /// added or removed.
    /// </summary>
    public bool HasChildren { get; set; }

    public short Level { get; set; }

    [NotMapped] public string FullPath { get; set; }

    public bool CanStoreHere { get; set; }

    public long? DiscrepancyReportSummary_Id { get; set; }

    [ForeignKey("DiscrepancyReportSummary_Id")]
    public DiscrepancyReportSummary DiscrepancyReportSummary { get; set; }

    public bool IsContainer { get; set; }

    public ICollection<AuditItem> AuditItems {get; set; } = new List<AuditItem>();

    public ICollection<DiscrepancyReportSummary> DiscrepancyReportSummaries { get; set; } = new List<DiscrepancyReportSummary>();

    /// <summary>
    /// Turns GroupLocations into Groups and clears GroupLocations. A second call leaves Groups as
    /// they were, because GroupLocations is already null by then.
    /// </summary>
    public void MapGroups()
    {
        // Map the GroupLocations to a collection of groups.
        if (this.GroupLocations != null)
            this.Groups = this.GroupLocations.Select(g => {
                // Cutting these back-references keeps serialisation from looping between group and
                // location and makes the graph smaller. Each Group is changed in place.
                g.Group.Locations = null; //relieve memory bloat
                g.Group.Organization = null; //relieve memory bloat
                return g.Group;
            } ).ToList();

        // Runs even when GroupLocations was already null, so the result is the same whatever state
        // the object started in.
        this.GroupLocations = null; //relieve member bloat

    }

    /// <summary>
    /// Map the parent locations
    /// </summary>
    public void MapParent()
    {
        // Walks up the whole ancestor chain and removes Office and group links from each level;
        // the chain must not loop, or this never ends.
        var parent = Parent;
        while (parent != null)
        {
            parent.MapGroups();
            parent.GroupLocations = null;
            parent.Office = null;
            parent = parent.Parent;
        }
    }

    public static explicit operator LocationView(Location location)
    {
        // These calls change the source Location itself, clearing GroupLocations and parent
        // Offices, so it cannot be used as before once it has been cast.
        location.MapGroups();
        location.MapParent();
        // The cast recurses for Parent, so a deep hierarchy builds one view per ancestor. Items
        // and DiscrepancyReportSummaries always start empty, and Office and Barcodes are always
        // null.
        var newLocation = new LocationView
        {
            Id = location.Id,
            Name = location.Name,
            Active = location.Active,
            Barcode = location.Barcode,
            LegacyBarcode = location.LegacyBarcode,
            OfficeId = location.OfficeId,
            Office = null, //relieve memory bloat
            Items = new List<ItemViewModel>(),
            Barcodes = null,
            Groups = location.Groups,
            ParentId = location.ParentId,
            Parent = location.Parent == null ? null : (LocationView)location.Parent,

            HasChildren = location.HasChildren,
            Level = location.Level,
            FullPath = location.FullPath,
            CanStoreHere = location.CanStoreHere,
            IsContainer = location.IsContainer,
            
            DiscrepancyReportSummaries = new List<DiscrepancyReportSummary>()
            
        };
        
        // ParentId is copied even when Parent was not loaded, so a view can hold a ParentId with a
        // null Parent.
        return newLocation;
    }
        
}

/// <summary>
/// View of the location hierarchy from database.
/// </summary>
[Table("LocationHierarchy")]
public class LocationHierarchy
{
    //The Id of the existing location.
    public long Id { get; set; }

    //One of Parent's lineage.
    public string Lineage { get; set; }

}

public class LocationAndSublocationsGuidBarcode
{
    public long Id { get; set; }
    public string Name { get; set; }
    public Guid Barcode { get; set; }
    public string LegacyBarcode { get; set; }

    public bool IsContainer { get; set; }

    [NotMapped]
    public string ParentLocation { get; set; }
}

/// <summary>
/// Object containing informaiton about a Location based on BarCode
/// </summary>
public class LocationHierarchyView
{
    /// <summary>
    /// Barcode ID
    /// </summary>
    private long LocationId { get; set; }

    /// <summary>
    /// Unique Value of this item includes location and other valiadation to
    /// to provide a unique id.
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public long Id { get; set; }

    /// <summary>
    /// Hierarchy fields are filled from the database view; the Id is supplied, not generated.
    /// </summary>
    [StringLength(4000)] public string Lineage { get; set; }

    public short? Level { get; set; }


    //The lineage of the top-most location.
    [StringLength(4000)] public string RootLineage { get; set; }

    //The Id of the top-most location.
    public long? RootId { get; set; }


    //The lineage of the immediate parent location.
    [StringLength(4000)] public string ParentLineage { get; set; }

    //The Id of the immediate parent location.
    public long? ParentId { get; set; }
}

/// <summary>
/// Object for retrieving Location, Subs, Items
/// </summary>
public class LocationView
{
    /// <summary>
    /// Key to the Location Object
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// Name of the location
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Active or not
    /// </summary>
    public bool Active { get; set; }
        
    /// <summary>
    /// Location barcode
    /// </summary>
    public Guid Barcode { get; set; }

    public string LegacyBarcode { get; set; }

    /// <summary>
    /// Key to the Office Object
    /// </summary>
    public long OfficeId { get; set; }

    /// <summary>
    /// Office which the location is associated with
    /// </summary>
    public Office Office { get; set; }


    /// <summary>
    /// Starts empty; this type fills no items itself.
    /// </summary>
    public ICollection<ItemViewModel> Items { get; set; } = new List<ItemViewModel>();

    public ICollection<long> Barcodes { get; set; }

    public ICollection<Group> Groups { get; set; } = new List<Group>();

    //The Id of the immediate parent Location.
    public long? ParentId { get; set; }
    public LocationView Parent { get; set; }

    public bool HasChildren { get; set; }

    public short Level { get; set; }

    public string FullPath { get; set; }

    public bool CanStoreHere { get; set; }

    public virtual ICollection<DiscrepancyReportSummary> DiscrepancyReportSummaries { get; set; } = new List<DiscrepancyReportSummary>();

    public bool IsContainer { get; set; }
}

/// <summary>
/// Light projection used to walk up the tree by name and parent Id.
/// </summary>
public class LocationWithParent
{
    public string Name { get; set; }

    public long? ParentId { get; set; }
}
