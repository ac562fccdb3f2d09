/*
 * Replaces the SQL Server procedure global_search_category with one that returns address skills
 * and merchant role names containing a search pattern. Each row is flagged with IsOpen when its
 * category appears in a list read from Variable.OpenCategory when the migration runs.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Tracker.Core.Db;

#nullable disable

namespace Core.Db.Migrations
{
    public partial class UpdateGlobalSearchNoResult : Migration
    {
        /// <summary>
        /// The list is fixed into the procedure text, so a later change to Variable.OpenCategory
        /// needs the procedure to be recreated.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both {0} placeholders receive the same quoted list. Spaces become backticks before
            // the comma split and ToTitleCase, then turn back into spaces. For example, "a b,c"
            // becomes "a`b" and "c", each wrapped in single quotes and joined with ", ". In the
            // merchant half, the WHERE z.Id != 1 filter also drops rows with no matching city,
            // because NULL != 1 is not true.
            migrationBuilder.Sql
                (
                    string.Format(@"
                    CREATE OR ALTER PROCEDURE [dbo].[global_search_category]
	                    @search_pattern varchar(50)
                    AS

                    SELECT a.UserId, a.Skill Category, c.Name LocationName, ct.Value LocationType, 0 IsCompany, IIF(a.Skill IN ({0}), 1, 0) IsOpen
                    FROM Address a
                    INNER JOIN (
	                    SELECT distinct Skill 
	                    FROM Address 
	                    WHERE (Status != 'Suspended' OR Status IS NULL) AND Skill like '%' + @search_pattern + '%' AND Skill IS NOT NULL
                    ) s
                     ON (a.Status != 'Suspended' OR a.Status IS NULL) AND a.Skill = s.Skill
                    LEFT JOIN City c on c.Id = a.LocationId
                    LEFT JOIN CityType ct on ct.Id = c.CityTypeId

                    UNION ALL 

                    SELECT b.Id UserId, z.Category, z.Name LocationName, z.Value LocationType, 1 IsCompany, IIF(z.Category IN ({0}), 1, 0) IsOpen
                    FROM CreditCardMerchant b
                    INNER JOIN (
	                    SELECT distinct x.Name Category, c.Id CityId, c.Name, x.Status, x.MerchantRoleId 
	                    FROM Role x
                        LEFT JOIN City c on c.Id = x.LocationId
	                    WHERE (x.Status != 'Suspended' OR x.Status IS NULL) 
		                    AND x.Name like '%' + @search_pattern + '%' 
	                    ) a
                     ON (b.Status != 'Suspended' OR b.Status IS NULL) AND b.MerchantRoleId = a.MerchantRoleId
                    LEFT JOIN (
	                    SELECT c.Id, c.Name, ct.Value, c.CityTypeId
		                    FROM City c 
                            LEFT JOIN CityType ct on ct.Id = c.CityTypeId
	                    ) z on z.Id = a.CityId
                    WHERE z.Id != 1;
                    ",
                    string.Join(", ", Variable.OpenCategory.Replace(" ","`").Split(",").Select(m => "'" + m.ToTitleCase().Replace("`"," ") + "'"))));
        }

        /// <summary>
        /// Down is empty, so rolling back this migration leaves the procedure as Up created it.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
