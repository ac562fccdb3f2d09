namespace Core.Helpers.Mongo
{
    /// <summary>
    /// Which organization fields a Mongo lookup filters on.
    /// </summary>
    public enum OrgFilterType
    {
        BothOnly,
        CreatingOrgOnly,
        EqCreatingOrgId,
        ObtainSharedResources,
        IncludeOrganization
    }
}
