/*
 * Declares three enums across two namespaces: organization plan types in Core.Db.Models, and
 * organization use types plus the model type list in Core.Db.Helpers. The first two tag each
 * member with a StringValue label that can differ from the member name, such as ClientTest
 * carrying "Client Test".
 */
using Core.Db.Helpers;

namespace Core.Db.Models
{
    public enum OrganizationTypeEnum
    {
        [StringValue("None")]
        None = 0,

        [StringValue("Trial")]
        Trial = 1,

        [StringValue("Free")]
        Free = 2,

        [StringValue("Client Test")]
        ClientTest = 3,

        [StringValue("Paid Client")]
        PaidClient = 4,
    }
}

namespace Core.Db.Helpers
{
    /// <summary>
    /// Declared in Core.Db.Helpers alongside ModelType, unlike OrganizationTypeEnum above.
    /// </summary>
    public enum OrganizationUseTypeEnum
    {
        [StringValue("None")]
        None = 0,

        [StringValue("Evidence")]
        Evidence = 1,

        [StringValue("Assets")]
        Assets = 2,

        [StringValue("EDiscovery")]
        EDiscovery = 3,
    }

    /// <summary>
    /// Numbers run from 0 to 46 with 42 unused; reusing 42 or renumbering members would change
    /// which member an existing integer maps to.
    /// </summary>
    public enum ModelType
    {
        None = 0,

        Organizations = 1,

        Offices = 2,

        Groups = 3,

        Cases = 4,

        Items = 5,

        Locations = 6,

        Media = 7,

        Tags = 8,

        Forms = 9,

        Users = 10,

        People = 11,

        Reports = 12,

        Announcements = 13,

        Tasks = 14,

        CategoryForms = 15,

        CheckIns = 16,

        CheckOuts = 17,

        Transfers = 18,

        Disposals = 19,

        Moves = 20,

        CustomStrings = 21,

        Categories = 22,

        OffenseTypeForms = 23,

        FollowUpDays = 24,

        Transitions = 25,

        OffenseTypes = 26,

        Notes = 27,

        NoteCategories = 28,

        MediaCategories = 29,

        TaskStatuses = 30,

        UserGroups = 31,

        AutoDispositions = 32,

        PersonTypeForms = 33,

        DiscrepancyReports = 34,

        Import = 35,

        Thumbnails = 36,

        Project = 37,

        ProjectType = 38,

        AgencyUser = 39,

        ConsultantOwner = 40,

        ProjectStatus = 41,

        TagGroups = 43,

        MediaExternalAccess = 44,

        RandomAudits = 45,

        UserForms = 46
    }
}
