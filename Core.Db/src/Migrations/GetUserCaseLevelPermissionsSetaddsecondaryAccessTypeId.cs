/*
 * Installs the SQL Server procedure GetUserCaseLevelPermissionsSet, which reports a user's grants
 * on restricted case-level entities of one organization and entity type. Permission groups come
 * from three sources: the user's own rows, rows of user groups the user belongs to, and group rows
 * tied to the user's office permissions within the organization. Those groups are matched against
 * organization ACL rows for one model type and one or two access types. Each restricted entity
 * yields one row per access type, and any grant wins.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <summary>
    /// Entity Framework applies this migration to TrackerContext, ordered by the timestamp in the
    /// migration id.
    /// </summary>
    [DbContext(typeof(TrackerContext))]
    [Migration("20211019082504_GetUserCaseLevelPermissionsSet-add-secondaryAccessTypeId")]
    public class GetUserCaseLevelPermissionsSetaddsecondaryAccessTypeId : Migration
    {
        /// <summary>
        /// Creates or replaces the procedure through EXEC, so the statement runs in its own batch;
        /// any single quote added to the body would have to be doubled.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // An @secondaryAccessTypeId of 0, the default, matches only @accessTypeId; @entityId 0
            // returns every entity. Because of the outer join, an entity with no matching group or
            // ACL row still appears, with a NULL AccessTypeId and Grant 0. MAX keeps 1 if any
            // source grants, for example grants 0 and 1 give 1.
            migrationBuilder.Sql(@"
          EXEC('CREATE OR ALTER PROCEDURE [dbo].[GetUserCaseLevelPermissionsSet]

	                @userId bigint,
                    @organizationId bigint,
	                @entityId bigint,
                    @entityType bigint,
                    @modelTypeId bigint,
	                @accessTypeId bigint,
					@secondaryAccessTypeId bigint = 0
                AS

                SET NOCOUNT ON;

                SELECT clpe.EntityId,
                       p.AccessTypeId,
                	   CAST(MAX(CASE WHEN (p.[Grant] IS NOT NULL) THEN p.[Grant] ELSE 0 END) AS bit) AS [Grant]
                  FROM [dbo].[CaseLevelPermissionsEntities] AS clpe
                  LEFT OUTER JOIN
                       (
					    SELECT clp.*, a.AccessTypeId, a.[Grant]
						FROM (
                            SELECT up.CaseLevelPermissionsEntityId,
                                   up.PermissionGroupId
                            FROM [dbo].[UserCaseLevelPermissions] AS up
                            WHERE up.UserId = @userId
                            
                            UNION ALL
                            
                            SELECT ugp.CaseLevelPermissionsEntityId,
                                   ugp.PermissionGroupId
                            FROM [dbo].[UserGroupCaseLevelPermissions] AS ugp,
                                 [dbo].[UserGroups] AS ug,
                                 [dbo].[UserGroupUsers] AS ugu
                            WHERE ugp.UserGroupId = ug.Id
                                AND ug.Id = ugu.UserGroup_Id
                                AND ugu.User_id = @userId

                            UNION ALL

                            SELECT gp.CaseLevelPermissionsEntityId,
                                   gp.PermissionGroupId
                            FROM [dbo].[GroupCaseLevelPermissions] as gp,
                                 [dbo].[UserOfficePermissions] as uop,
                                 [dbo].[Offices] as o
                            WHERE gp.InitialPermissionGroupId = uop.GroupId
                                AND uop.UserId = @userId
                                AND uop.OfficeId = o.Id
                                AND o.OrganizationId = @organizationId
							   
                        ) AS clp

                        LEFT OUTER JOIN [dbo].[ACLOrganizations] AS a
                            ON clp.PermissionGroupId = a.GroupId
                        WHERE (a.Id IS NULL OR (a.EntityId = @organizationId AND a.ModelTypeId = @modelTypeId AND (a.AccessTypeId = @accessTypeId OR (@secondaryAccessTypeId != 0 AND a.AccessTypeId = @secondaryAccessTypeId))))
                       ) AS p
                    ON clpe.Id = p.CaseLevelPermissionsEntityId
                 WHERE clpe.IsEntityRestricted = 1
                   AND clpe.OrganizationId = @organizationId
                   AND clpe.EntityType = @entityType
                   AND (@entityId = 0 OR clpe.EntityId = @entityId)
                 GROUP BY clpe.EntityId, p.AccessTypeId;
            ')");
        }
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
