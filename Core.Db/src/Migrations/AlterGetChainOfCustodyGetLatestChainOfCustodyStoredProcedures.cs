/*
 * Sets two SQL Server stored procedures back to the bodies below by issuing ALTER PROCEDURE
 * scripts from Down. Both procedures take an item id and gather that item's check-ins, check-outs,
 * moves, transfers and disposals through the matching *Items link tables. They merge these rows
 * with UNION into one row shape, tagged by a Type string. GetChainOfCustody returns every such row
 * ordered by Date, oldest first, while GetLatestChainOfCustody sorts the same union newest first
 * and keeps only the top row. Neither script refers to the other, so their order in Down does not
 * matter.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    public partial class AlterGetChainOfCustodyGetLatestChainOfCustodyStoredProcedures : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The GO lines split this script into batches, because SQL Server requires ALTER
            // PROCEDURE to begin its own batch and stores the ANSI_NULLS and QUOTED_IDENTIFIER
            // settings in force at that time with the procedure. Columns of a UNION are matched by
            // position and named from the first SELECT, so every branch must keep the same count
            // and order. The disposal branch's unaliased wv columns therefore still land in the
            // Witness* columns. UNION also drops rows that are identical in every column. Example:
            // an item checked out on day 1 and checked in on day 3 yields an 'out' row, then an
            // 'in' row.
            migrationBuilder.Sql(@"
            SET ANSI_NULLS ON
            GO
            SET QUOTED_IDENTIFIER ON
            GO
            ALTER PROCEDURE [dbo].[GetChainOfCustody]
                        @itemId int
                    AS
                    --This stored procedure creates a view combining all the information needed for the Chain of Custody (CoC) view on the client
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
                            0 as MethodId,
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

                            0 as MethodId, --DISPOSAL METHOD NOT APPLICABLE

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
                        LEFT JOIN Offices offFromTable on offFromTable.Id = co.OfficeId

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
    		                0 as MethodId,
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
    		                0 as MethodId,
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
    		                d.MethodId as MethodId,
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

                        ) trans ORDER BY trans.[Date]
            GO
			");

            // Uses the same five-branch union but sorts by Date descending and keeps TOP 1. For
            // the day 1 check-out and day 3 check-in it returns only the 'in' row, and for an item
            // with no linked transactions it returns no row. Unlike GetChainOfCustody, the
            // check-in branch here returns null for LocationFullPath, so only a 'move' row carries
            // a path. Moves join no Verifications table, so their verification columns are always
            // null. Only disposals fill ActualDisposedDate and the witness verification columns,
            // and a missing DisposalUserId is reported as 0.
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
                        null as LocationFullPath,
                        NULL as ReasonId,
                        0 as MethodId,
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

                        0 as MethodId, --DISPOSAL METHOD NOT APPLICABLE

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
                    LEFT JOIN Offices offFromTable on offFromTable.Id = co.OfficeId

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
		                0 as MethodId,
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
		                0 as MethodId,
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
		                d.MethodId as MethodId,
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
            ");
        }
    }
}
