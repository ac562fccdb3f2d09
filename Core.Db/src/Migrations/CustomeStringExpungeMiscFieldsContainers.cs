/*
 * Adds six display strings for court orders and expunging to CustomStringNames, each with an
 * English default, and then gives every name that has no value rows one value per language
 * template, copied from its default; Down undoes nothing.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210928162725_CustomeStringExpungeMiscFieldsContainers")]
    public partial class CustomeStringExpungeMiscFieldsContainers : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
			   // The right joins keep only rows with no match, so reruns add nothing twice. A
			   // value row in any template skips the name, since values match on name alone.
			   // Example: six new names and three templates give eighteen value rows. The false
			   // argument keeps the batch inside the migration transaction.
			   migrationBuilder.Sql(@"
			   DECLARE @stringsToAdd TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				) 
 
				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'PEOPLE.COURT.ORDER.NUMBER', 'Court Order #' 

				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'PEOPLE.COURT.TOOLTIP.COURT.DATE', 'Court Date' 

				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'PEOPLE.COURT.DATE', 'Court Date ' 

				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'PEOPLE.COURT.ORDER.JUDGE', 'Judge' 				

				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'PEOPLE.EXPUNGE.CONFIRMATION', 'You are about to Expunge records which will overwrite certain data fields and all history records on that data.  This action is not reversible.' 

				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'PEOPLE.EXPUNGE.NOTFOUND', 'Person Not found' 

			 

				INSERT INTO CustomStringNames (Name , DefaultValue)
					 SELECT s.csname, s.csvalue
					   FROM CustomStringNames n 
						   right join @stringsToAdd s
						   ON n.Name = s.csname
					  WHERE n.Id is null;

	
				INSERT INTO CustomStringValues(CustomStringNameId, Value, LanguageTemplateId)
					 SELECT n.Id, n.DefaultValue, t.Id
					   FROM CustomStringValues v
							right join CustomStringNames n
							ON v.CustomStringNameId = n.Id,
							LanguageTemplates t
					  WHERE v.Id is null;

				 
			", false);


        }

        /// <summary>
        /// Empty, so rolling back leaves the added names and values in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
