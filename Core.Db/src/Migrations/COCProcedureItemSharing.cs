/*
 * Adds the custom string named LEGACY_COC.CORRESPONDENT_ORGANIZATION and replaces the two stored
 * procedures that build an item's chain of custody. Up runs three raw SQL batches in order: string
 * seeding, then GetChainOfCustody, then GetLatestChainOfCustody. Both procedures expose a
 * CorrespondentOrganization column, which is the organization name looked up from a check-in's
 * SourceOrganizationId or a check-out's DestinationOrganizationId. Moves, transfers and disposals
 * return NULL in that column. The procedures build the same five-way union of transaction rows and
 * differ only in ordering and in how many rows they return.
 */
namespace Core.Db.Migrations
{
    using System;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;

    [DbContext(typeof(TrackerContext))]
    [Migration("20221212095754_COCProcedureItemSharing")]
    public partial class COCProcedureItemSharing : Migration
    {
        /// <summary>
        /// Passes false as the second argument on every call, so no batch suppresses the migration
        /// transaction. The three batches share no state. The string rows and the two procedure
        /// definitions are separate changes, so their order does not matter for correctness. Each
        /// procedure is changed with ALTER, not CREATE, so both procedures must already exist in
        /// the database. If either is missing, that batch fails and the migration stops.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Inserts the name only when a right join against @stringsToAdd finds no
            // CustomStringNames row with that name, so running the batch again adds no duplicate.
            // The values insert then pairs every name that has no CustomStringValues row at all
            // with every LanguageTemplates row, using the name's DefaultValue. With three
            // templates, the new name gets three rows reading "Corresponding Organization". A name
            // that already has a value in any language is skipped. The UPDATE statements copy
            // name, default and value text from whatever rows @stringsToUpdate holds, matched on
            // name.
            migrationBuilder.Sql(@"
			   DECLARE @stringsToAdd TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)

				DECLARE @stringsToUpdate TABLE
				(
				  csname nvarchar(255),
				  csvalue nvarchar(max)
				)
 
				INSERT INTO @stringsToAdd (csname , csvalue)
				SELECT  'LEGACY_COC.CORRESPONDENT_ORGANIZATION', 'Corresponding Organization' 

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

				UPDATE CustomStringNames
					 SET Name = s.csname,
						 DefaultValue = s.csvalue
					   FROM CustomStringNames AS n 
						    INNER JOIN @stringsToUpdate as s
						    ON n.Name = s.csname
				WHERE n.Name = s.csname;

	
				UPDATE CustomStringValues
					 SET value = n.DefaultValue
					  FROM CustomStringValues AS v
							INNER JOIN CustomStringNames AS n
							ON v.CustomStringNameId = n.Id
							INNER JOIN @stringsToUpdate AS s
						    ON n.Name = s.csname
					  WHERE v.CustomStringNameId = n.Id;
			", false);
            // The EF Core SQL Server provider splits this text into batches at each GO line, and
            // ALTER PROCEDURE has to be the only statement in its batch. Every union branch must
            // list the same number of columns in the same order, because UNION matches them by
            // position. The result column names come from the check-in branch, so aliases in later
            // branches have no effect. UNION without ALL drops rows that are identical in every
            // column. Rows are sorted by Date ascending, so the item's oldest transaction comes
            // first.
            migrationBuilder.Sql(@"SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
ALTER PROCEDURE [dbo].[GetChainOfCustody]
    @itemId int
AS
BEGIN
    SELECT *
    FROM    --CHECK INS
    (
        SELECT
            c.Id,
            'in' as [Type],
            c.ReturnedById as IssuedFromId,
            c.CheckedInById as IssuedToId,
            c.WitnessId,
            c.Notes,
            NULL as ExpectedReturnDate,
            NULL as ActualDisposedDate,
            c.[Date],
            c.LocationId as LocationId,
            c.LocationFullPath as LocationFullPath,
            NULL as ReasonId,
            NULL as ReasonName,
            0 as MethodId,
            destOrgFromTable.Name as CorrespondentOrganization,
            orgFromTable.Name as Organization,
            offFromTable.Name as Office, --ORGANIZATION AND OFFICE THAT THE ITEM WAS IN AT TIME OF TRANSACTION
            offFromTable.Id as OfficeId,
            NULL as issuedFromOrgName, NULL as issuedFromOfficeName, --ISSSUED FROM LOCATION
            NULL as issuedToOrgName, NULL as issuedToOfficeName, --ISSUED TO LOCATION
            v.VerificationStatusId AS VerificationStatusId,
            vs.Name as VerificationStatusName,
            v.ResponseDate as VerificationResponseDate,
            v.RequestedDate as VerificationRequestedDate,
            NULL as WitnessVerificationStatusId,
            NULL as WitnessVerificationStatusName,
            NULL as WitnessVerificationResponseDate,
            NULL as WitnessVerificationRequestedDate
        FROM [dbo].[CheckIns] c
        --Get the organization and office tables associated with this CheckIn entry
        LEFT JOIN Organizations orgFromTable on orgFromTable.Id = c.OrganizationId
        LEFT JOIN Organizations destOrgFromTable on destOrgFromTable.Id = c.SourceOrganizationId
        LEFT JOIN Offices offFromTable on offFromTable.Id = c.OfficeId
        LEFT JOIN Verifications v on c.VerificationId = v.Id
        LEFT JOIN VerificationStatus vs on v.VerificationStatusId = vs.Id
        WHERE c.Id in (select CheckInId from [dbo].[CheckInItems] where ItemId = @itemId)

        UNION   --CHECK OUTS
        SELECT
            co.Id,
            'out' as [Type],
            co.CheckedOutById as IssuedFromId,
            co.TakenById as IssuedToId,
            co.WitnessId,
            co.Notes,
            co.ExpectedReturnDate as ExpectedReturnDate,
            NULL as ActualDisposedDate,
            co.[Date],
            NULL as LocationId, --LOCATION IN OFFICE WHERE ITEM RESIDES, NULL AS IT'S OUT
            null as LocationFullPath,
            co.ReasonId as ReasonId, --CHECK OUT REASON, e.g. 'Taking to court.'
            coReasons.Name as ReasonName,
            0 as MethodId, --DISPOSAL METHOD NOT APPLICABLE
            destOrgFromTable.Name as CorrespondentOrganization,
            orgFromTable.Name as Organization,
            offFromTable.Name as Office, --ORGANIZATION AND OFFICE THAT THE ITEM WAS IN AT TIME OF TRANSACTION
            offFromTable.Id as OfficeId,
            NULL as issuedFromOrgName, NULL as issuedFromOfficeName, --ISSSUED FROM LOCATION
            NULL as issuedToOrgName, NULL as issuedToOfficeName, --ISSUED TO LOCATION
            v.VerificationStatusId,
            vs.Name as VerificationStatusName,
            v.ResponseDate as VerificationResponseDate,
            v.RequestedDate as VerificationRequestedDate,
            NULL as WitnessVerificationStatusId,
            NULL as WitnessVerificationStatusName,
            NULL as WitnessVerificationResponseDate,
            NULL as WitnessVerificationRequestedDate
        FROM [dbo].[CheckOuts] co
        --Get the organization and office tables associated with this CheckOut entry
        LEFT JOIN Organizations orgFromTable on orgFromTable.Id = co.OrganizationId
        LEFT JOIN Organizations destOrgFromTable on destOrgFromTable.Id = co.DestinationOrganizationId
        LEFT JOIN Offices offFromTable on offFromTable.Id = co.OfficeId
        LEFT JOIN CheckOutReasons coReasons on coReasons.Id = co.ReasonId
        LEFT JOIN Verifications v on co.VerificationId = v.Id
        LEFT JOIN VerificationStatus vs on v.VerificationStatusId = vs.Id
        WHERE co.Id in (select CheckOutId from [dbo].[CheckOutItems] where ItemId = @itemId)

        UNION   --MOVES
        SELECT
            m.Id, 
	        'move' as [Type], 
	        m.MovedById as IssuedFromId, 
	        m.MovedById as IssuedToId,
            NULL as WitnessId, 
	        m.Notes,
			NULL as ExpectedReturnDate,
			NULL as ActualDisposedDate,
	        m.[Date],
	        m.locationId as LocationId, 
	        m.LocationFullPath as LocationFullPath,
	        0 as ReasonId, 
	        NULL as ReasonName,
	        0 as MethodId,
	        NULL as CorrespondentOrganization,
	        orgFromTable.Name as Organization, 
	        offFromTable.Name as Office, --ORGANIZATION AND OFFICE THAT THE ITEM WAS IN AT TIME OF TRANSACTION
            offFromTable.Id as OfficeId,
            --COALESCE(iIncomingOrg.Name, iCreatingOrg.Name) as Organization,--ORGANIZATION THAT THE ITEM IS CURRENTLY IN(UNUSED ATM)
            NULL as issuedFromOrgName, NULL as issuedFromOfficeName, --ISSSUED FROM LOCATION
            NULL as issuedToOrgName, NULL as issuedToOfficeName, --ISSUED TO LOCATION
            NULL as VerificationStatusId,
	        NULL as VerificationStatusName,
            NULL as VerificationResponseDate,
	        NULL as VerificationRequestedDate,
	        NULL as WitnessVerificationStatusId,
	        NULL as WitnessVerificationStatusName,
            NULL as WitnessVerificationResponseDate,
	        NULL as WitnessVerificationRequestedDate
        FROM [dbo].[Moves] m
        LEFT JOIN Organizations orgFromTable on orgFromTable.Id = m.OrganizationId
        LEFT JOIN Offices offFromTable on offFromTable.Id = m.OfficeId
        WHERE m.Id in (select MoveId from [dbo].[MoveItems] where ItemId = @itemId)

        UNION   --TRANSFERS
        SELECT
            t.Id, 
	        'transfer' as [Type], 
	        t.TransferredFromId as IssuedFromId, 
	        t.TransferredToId as IssuedToId, 
	        t.WitnessId,
            t.Notes,
            NULL as ExpectedReturnDate,
            NULL as ActualDisposedDate,
	        t.[Date],
	        NULL as LocationId, 
	        null as LocationFullPath,
	        0 as ReasonId, 
	        NULL as ReasonName,
	        0 as MethodId,
	        NULL as CorrespondentOrganization,
	        orgFromTable.Name as Organization, 
	        offFromTable.Name as Office, --ORGANIZATION AND OFFICE THAT THE ITEM WAS IN AT TIME OF TRANSACTION 
            offFromTable.Id as OfficeId,
	        --COALESCE(iIncomingOrg.Name, iCreatingOrg.Name) as Organization,--ORGANIZATION THAT THE ITEM IS CURRENTLY IN(UNUSED ATM)
            NULL as issuedFromOrgName, NULL as issuedFromOfficeName, --ISSSUED FROM LOCATION
            NULL as issuedToOrgName, NULL as issuedToOfficeName,      --ISSUED TO LOCATION
            v.VerificationStatusId,
            vs.Name as VerificationStatusName,
            v.ResponseDate as VerificationResponseDate,
            v.RequestedDate as VerificationRequestedDate,
            NULL as WitnessVerificationStatusId,
            NULL as WitnessVerificationStatusName,
            NULL as WitnessVerificationResponseDate,
            NULL as WitnessVerificationRequestedDate
        FROM [dbo].[Transfers] t
        --Get the org and office for the transfer:
        LEFT JOIN Organizations orgFromTable on orgFromTable.Id = t.OrganizationId
        LEFT JOIN Offices offFromTable on offFromTable.Id = t.OfficeId
        LEFT JOIN Verifications v on t.VerificationId = v.Id
        LEFT JOIN VerificationStatus vs on v.VerificationStatusId = vs.Id
        WHERE t.Id in (select TransferId from [dbo].[TransferItems] where ItemId = @itemId)

        UNION   --DISPOSALS
        SELECT
            d.Id, 
	        'disposals' as [Type], 
	        COALESCE(d.DisposalUserId, 0) as IssuedFromId, 
	        d.DisposedById as IssuedToId,
            d.WitnessId as WitnessId,
	        d.Notes,
            NULL as ExpectedReturnDate,
            d.ActualDisposedDate as ActualDisposedDate,
	        [Date],
            NULL as LocationId,    
            null as LocationFullPath,                    
	        0 as ReasonId,
	        NULL as ReasonName,
	        d.MethodId as MethodId,
	        NULL as CorrespondentOrganization,
	        orgFromTable.Name as Organization,
            offFromTable.Name as Office, --ORGANIZATION AND OFFICE THAT THE ITEM WAS IN AT TIME OF TRANSACTION    
            offFromTable.Id as OfficeId,	                 
	        --COALESCE(iIncomingOrg.Name, iCreatingOrg.Name) as Organization,--ORGANIZATION THAT THE ITEM IS CURRENTLY IN(UNUSED ATM)
            NULL as issuedFromOrgName, NULL as issuedFromOfficeName, --LOCATION OF PERSON ITEM WAS ISSUED BY
            NULL as issuedToOrgName, NULL as issuedToOfficeName, --LOCATION OF PERSON ITEM WAS ISSUED TO
            v.VerificationStatusId,
            vs.Name as VerificationStatusName,
            v.ResponseDate as VerificationResponseDate,
            v.RequestedDate as VerificationRequestedDate,
            wv.VerificationStatusId,
            wvs.Name as WitnessVerificationStatusName,
            wv.ResponseDate AS WitnessVerificationResponseDate,
            wv.RequestedDate AS WitnessVerificationRequestDate
        FROM [dbo].[Disposals] d
        LEFT JOIN Organizations orgFromTable on orgFromTable.Id = d.OrganizationId
        LEFT JOIN Offices offFromTable on offFromTable.Id = d.OfficeId
        LEFT JOIN Verifications v on d.VerificationId = v.Id
        LEFT JOIN VerificationStatus vs on v.VerificationStatusId = vs.Id
        LEFT JOIN Verifications wv on d.WitnessVerificationId = wv.Id
        LEFT JOIN VerificationStatus wvs on wv.VerificationStatusId = wvs.Id
        WHERE d.Id IN (SELECT DisposalId FROM [dbo].[DisposalItems] WHERE ItemId = @itemId)
    ) trans
    ORDER BY trans.[Date]
END
GO
", false);
            // Uses the same five-branch union, but selects TOP 1 ordered by Date descending, so
            // only the most recent transaction is returned. For example, with a check-out dated
            // the 1st and a check-in dated the 3rd, only the check-in row comes back. If two
            // transactions share the latest Date, the ORDER BY gives no tie-break, so either may
            // be returned. An item with no rows in any of the five link tables returns an empty
            // result. This procedure body has no BEGIN/END, so everything up to the GO line
            // belongs to the procedure.
            migrationBuilder.Sql(@"SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
ALTER   PROCEDURE [dbo].[GetLatestChainOfCustody]
						@itemId int
                AS
                --This stored procedure creates a view combining all the information needed for the Latest Chain of Custody (CoC) view on the client
                SELECT TOP 1 *

                    FROM    --CHECK INS
                    (
                    SELECT

                        c.Id,
                        'in' as [Type],
                        c.ReturnedById as IssuedFromId,
                        c.CheckedInById as IssuedToId,
                        c.WitnessId,
                        c.Notes,
                        NULL as ExpectedReturnDate,
                        NULL as ActualDisposedDate,
                        c.[Date],
                        c.LocationId as LocationId,
                        c.LocationFullPath as LocationFullPath,
                        NULL as ReasonId,
						NULL as ReasonName,
                        0 as MethodId,
						destOrgFromTable.Name as CorrespondentOrganization,
                        orgFromTable.Name as Organization,
                        offFromTable.Name as Office, --ORGANIZATION AND OFFICE THAT THE ITEM WAS IN AT TIME OF TRANSACTION
						offFromTable.Id as OfficeId,

                        NULL as issuedFromOrgName, NULL as issuedFromOfficeName, --ISSSUED FROM LOCATION

                        NULL as issuedToOrgName, NULL as issuedToOfficeName, --ISSUED TO LOCATION

                        v.VerificationStatusId AS VerificationStatusId,
                        vs.Name as VerificationStatusName,
                        v.ResponseDate as VerificationResponseDate,
                        v.RequestedDate as VerificationRequestedDate,
                        NULL as WitnessVerificationStatusId,
                        NULL as WitnessVerificationStatusName,
                        NULL as WitnessVerificationResponseDate,
                        NULL as WitnessVerificationRequestedDate

                    FROM[dbo].[CheckIns] c
                    --Get the organization and office tables associated with this CheckIn entry
                    LEFT JOIN Organizations orgFromTable on orgFromTable.Id = c.OrganizationId
					LEFT JOIN Organizations destOrgFromTable on destOrgFromTable.Id = c.SourceOrganizationId
                    LEFT JOIN Offices offFromTable on offFromTable.Id = c.OfficeId

                    LEFT JOIN Verifications v on c.VerificationId = v.Id

                    LEFT JOIN VerificationStatus vs on v.VerificationStatusId = vs.Id

                    WHERE c.Id in (select CheckInId from[dbo].[CheckInItems] where ItemId = @itemId)


                    UNION   --CHECK OUTS

                    SELECT

                        co.Id,
                        'out' as [Type],
                        co.CheckedOutById as IssuedFromId,
                        co.TakenById as IssuedToId,
                        co.WitnessId,
                        co.Notes,
                        co.ExpectedReturnDate as ExpectedReturnDate,
                        NULL as ActualDisposedDate,
                        co.[Date],
                        NULL as LocationId, --LOCATION IN OFFICE WHERE ITEM RESIDES, NULL AS IT'S OUT

                        null as LocationFullPath,
                        co.ReasonId as ReasonId, --CHECK OUT REASON, e.g. 'Taking to court.'
						coReasons.Name as ReasonName,

                        0 as MethodId, --DISPOSAL METHOD NOT APPLICABLE

						destOrgFromTable.Name as CorrespondentOrganization,
                        orgFromTable.Name as Organization,
                        offFromTable.Name as Office, --ORGANIZATION AND OFFICE THAT THE ITEM WAS IN AT TIME OF TRANSACTION
						offFromTable.Id as OfficeId,

                        NULL as issuedFromOrgName, NULL as issuedFromOfficeName, --ISSSUED FROM LOCATION

                        NULL as issuedToOrgName, NULL as issuedToOfficeName, --ISSUED TO LOCATION

                        v.VerificationStatusId,
                        vs.Name as VerificationStatusName,
                        v.ResponseDate as VerificationResponseDate,
                        v.RequestedDate as VerificationRequestedDate,
                        NULL as WitnessVerificationStatusId,
                        NULL as WitnessVerificationStatusName,
                        NULL as WitnessVerificationResponseDate,
                        NULL as WitnessVerificationRequestedDate


                    FROM[dbo].[CheckOuts] co
                    --Get the organization and office tables associated with this CheckOut entry
                    LEFT JOIN Organizations orgFromTable on orgFromTable.Id = co.OrganizationId
					LEFT JOIN Organizations destOrgFromTable on destOrgFromTable.Id = co.DestinationOrganizationId
                    LEFT JOIN Offices offFromTable on offFromTable.Id = co.OfficeId

					LEFT JOIN CheckOutReasons coReasons on coReasons.Id = co.ReasonId

                    LEFT JOIN Verifications v on co.VerificationId = v.Id

                    LEFT JOIN VerificationStatus vs on v.VerificationStatusId = vs.Id
                    WHERE co.Id in (select CheckOutId from[dbo].[CheckOutItems] where ItemId = @itemId)


                UNION   --MOVES
                SELECT

                        m.Id, 
		                'move' as [Type], 
		                m.MovedById as IssuedFromId, 
		                m.MovedById as IssuedToId,
						NULL as WitnessId, 
		                m.Notes,
                        NULL as ExpectedReturnDate,
                        NULL as ActualDisposedDate,
		                m.[Date],
		                m.locationId as LocationId, 
						m.LocationFullPath as LocationFullPath,
		                0 as ReasonId, 
						NULL as ReasonName,
		                0 as MethodId,
						NULL as CorrespondentOrganization,
		                orgFromTable.Name as Organization, 
		                offFromTable.Name as Office, --ORGANIZATION AND OFFICE THAT THE ITEM WAS IN AT TIME OF TRANSACTION
						offFromTable.Id as OfficeId,
                        --COALESCE(iIncomingOrg.Name, iCreatingOrg.Name) as Organization,--ORGANIZATION THAT THE ITEM IS CURRENTLY IN(UNUSED ATM)

                        NULL as issuedFromOrgName, NULL as issuedFromOfficeName, --ISSSUED FROM LOCATION

                        NULL as issuedToOrgName, NULL as issuedToOfficeName,      --ISSUED TO LOCATION

                        NULL as VerificationStatusId,
						NULL as VerificationStatusName,
                        NULL as VerificationResponseDate,
						NULL as VerificationRequestedDate,
						NULL as WitnessVerificationStatusId,
						NULL as WitnessVerificationStatusName,
                        NULL as WitnessVerificationResponseDate,
						NULL as WitnessVerificationRequestedDate

                    FROM[dbo].[Moves] m
                   LEFT JOIN Organizations orgFromTable on orgFromTable.Id = m.OrganizationId
                    LEFT JOIN Offices offFromTable on offFromTable.Id = m.OfficeId
                    WHERE m.Id in (select MoveId from[dbo].[MoveItems]
                where ItemId = @itemId )


                    UNION   --TRANSFERS

                    SELECT

                        t.Id, 
		                'transfer' as [Type], 
		                t.TransferredFromId as IssuedFromId, 
		                t.TransferredToId as IssuedToId, 
						t.WitnessId,
		                t.Notes,
                        NULL as ExpectedReturnDate,
                        NULL as ActualDisposedDate,
		                t.[Date],
		                NULL as LocationId, 
						null as LocationFullPath,
		                0 as ReasonId,
						NULL as ReasonName,
		                0 as MethodId,
						NULL as CorrespondentOrganization,
		                orgFromTable.Name as Organization, 
		                offFromTable.Name as Office, --ORGANIZATION AND OFFICE THAT THE ITEM WAS IN AT TIME OF TRANSACTION 
						offFromTable.Id as OfficeId,
		                --COALESCE(iIncomingOrg.Name, iCreatingOrg.Name) as Organization,--ORGANIZATION THAT THE ITEM IS CURRENTLY IN(UNUSED ATM)

                        NULL as issuedFromOrgName, NULL as issuedFromOfficeName, --ISSSUED FROM LOCATION

                        NULL as issuedToOrgName, NULL as issuedToOfficeName,      --ISSUED TO LOCATION
                        v.VerificationStatusId,
                        vs.Name as VerificationStatusName,
                        v.ResponseDate as VerificationResponseDate,
                        v.RequestedDate as VerificationRequestedDate,
                        NULL as WitnessVerificationStatusId,
                        NULL as WitnessVerificationStatusName,
                        NULL as WitnessVerificationResponseDate,
                        NULL as WitnessVerificationRequestedDate

                    FROM [dbo].[Transfers] t

                    --Get the org and office for the transfer:
                    LEFT JOIN Organizations orgFromTable on orgFromTable.Id = t.OrganizationId
                    LEFT JOIN Offices offFromTable on offFromTable.Id = t.OfficeId

                    LEFT JOIN Verifications v on t.VerificationId = v.Id

                    LEFT JOIN VerificationStatus vs on v.VerificationStatusId = vs.Id


                    WHERE t.Id in (select TransferId from [dbo].TransferItems where ItemId = @itemId)

                    UNION   --DISPOSALS

                    SELECT

                        d.Id, 
		                'disposals' as [Type], 
		                COALESCE(d.DisposalUserId, 0)  as IssuedFromId, 
		                d.DisposedById as IssuedToId,
						d.WitnessId as WitnessId,
		                d.Notes,
                        NULL as ExpectedReturnDate,
                        d.ActualDisposedDate as ActualDisposedDate,
		                [Date],
                        NULL as LocationId,	
						null as LocationFullPath,	                
		                0 as ReasonId, 
						NULL as ReasonName,
		                d.MethodId as MethodId,
						NULL as CorrespondentOrganization,
		                orgFromTable.Name as Organization,
                        offFromTable.Name as Office, --ORGANIZATION AND OFFICE THAT THE ITEM WAS IN AT TIME OF TRANSACTION 	
						offFromTable.Id as OfficeId,	                 
		                --COALESCE(iIncomingOrg.Name, iCreatingOrg.Name) as Organization,--ORGANIZATION THAT THE ITEM IS CURRENTLY IN(UNUSED ATM)

                        NULL as issuedFromOrgName, NULL as issuedFromOfficeName, --LOCATION OF PERSON ITEM WAS ISSUED BY

                        NULL as issuedToOrgName, NULL as issuedToOfficeName, --LOCATION OF PERSON ITEM WAS ISSUED TO
                        v.VerificationStatusId,
                        vs.Name as VerificationStatusName,
                        v.ResponseDate as VerificationResponseDate,
                        v.RequestedDate as VerificationRequestedDate,
                        wv.VerificationStatusId,
                        wvs.Name as WitnessVerificationStatusName,
                        wv.ResponseDate AS WitnessVerificationResponseDate,
                        wv.RequestedDate AS WitnessVerificationRequestDate

                    FROM [dbo].[Disposals] d

                    LEFT JOIN Organizations orgFromTable on orgFromTable.Id = d.OrganizationId
                    LEFT JOIN Offices offFromTable on offFromTable.Id = d.OfficeId

                    LEFT JOIN Verifications v on d.VerificationId = v.Id

                    LEFT JOIN VerificationStatus vs on v.VerificationStatusId = vs.Id

                    LEFT JOIN Verifications wv on d.WitnessVerificationId = wv.Id

                    LEFT JOIN VerificationStatus wvs on wv.VerificationStatusId = wvs.Id
                    WHERE d.Id IN (SELECT DisposalId FROM [dbo].[DisposalItems] WHERE ItemId = @itemId)

                    ) trans ORDER BY trans.[Date] DESC
                GO
            ", false);
        }
    }
}
