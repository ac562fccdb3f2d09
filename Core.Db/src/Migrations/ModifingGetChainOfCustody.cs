/*
 * Replaces the GetChainOfCustody stored procedure so that every row it returns carries a generated
 * UniqueId, and restores the earlier definition on rollback. Up first drops any existing
 * procedure. It then sends a second script that sets ANSI_NULLS and QUOTED_IDENTIFIER and creates
 * the procedure through dynamic SQL. The procedure gathers the check-ins, check-outs, moves,
 * transfers and disposals linked to one item id into a single result ordered by date. Down alters
 * the procedure back to the same union without UniqueId, so it relies on Up having left the
 * procedure in place.
 */
#pragma warning disable IDE0161 // Convert to file-scoped namespace
namespace Core.Db.Migrations;
#pragma warning restore IDE0161 // Convert to file-scoped namespace

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

/// <inheritdoc />
[DbContext(typeof(TrackerContext))]
[Migration("20230224164511_ModifingGetChainOfCustody")]
public class ModifingGetChainOfCustody : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <summary>
        /// Builds the newer procedure in two Sql operations that must run in this order: the
        /// guarded drop, then the create script. The outer SELECT puts NewId() as UniqueId in front
        /// of the union's columns, which the body Down restores does not have. NEWID is evaluated
        /// per row, so a check-in returned by two separate calls gets two unrelated GUIDs. The GUID
        /// is added outside the derived table trans, so the UNION's duplicate removal still
        /// compares only the transaction columns.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This value is used only to build the drop statement. The create script names
            // [dbo].[GetChainOfCustody] literally, so changing this value alone would drop one
            // name and create another.
            var storedProc = "GetChainOfCustody";

            // Drop stored procedure so it can be recreated.
            var removedProc = $@"
                IF OBJECT_ID('dbo.{storedProc}', 'P') IS NOT NULL
                    DROP PROC dbo.{storedProc}
                ";

            // Runs as its own operation, ahead of the create script. OBJECT_ID with type 'P'
            // returns NULL when no procedure of that name exists, so on a database without it the
            // IF skips the DROP and nothing fails. When the procedure exists, the drop is required
            // because the later script uses CREATE PROCEDURE, which errors if the name is already
            // taken.
            migrationBuilder.Sql(removedProc);

            // The GO lines split this text into separate batches, which EF Core's SQL Server
            // provider sends one at a time. SQL Server stores the ANSI_NULLS and QUOTED_IDENTIFIER
            // settings in effect when a procedure is created, so the SET batches come first. The
            // CREATE runs inside EXEC('...') as dynamic SQL, which is why every quote in the body
            // is doubled, so ''in'' becomes the literal 'in'. Because this is a C# $@ string, any
            // brace added to the SQL must be doubled too. UNION pairs columns by position and
            // takes their names from the first, check-in, branch, so every branch must keep the
            // same column count and order.
            migrationBuilder.Sql($@"  
                    SET ANSI_NULLS ON
                    GO

                    SET QUOTED_IDENTIFIER ON
                    GO

                   EXEC('CREATE PROCEDURE [dbo].[GetChainOfCustody]
                            @itemId int
                        AS

                        --This stored procedure creates a view combining all the information needed for the Chain of Custody (CoC) view on the client
                            SELECT  
                                NewId() as UniqueId,
				                *
                            FROM    --CHECK INS
                            (
                            SELECT

                                c.Id,
                                ''in'' as [Type],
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
                                ''out'' as [Type],
                                co.CheckedOutById as IssuedFromId,
                                co.TakenById as IssuedToId,
                                co.WitnessId,
                                co.Notes,
                                co.ExpectedReturnDate as ExpectedReturnDate,
    						    NULL as ActualDisposedDate,
                                co.[Date],
                                NULL as LocationId, --LOCATION IN OFFICE WHERE ITEM RESIDES, NULL AS IT''S OUT

                                null as LocationFullPath,
                                co.ReasonId as ReasonId, --CHECK OUT REASON, e.g. ''Taking to court.''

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
    		                    ''move'' as [Type], 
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
    		                    ''transfer'' as [Type], 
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
    		                    ''disposals'' as [Type], 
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

                            ) trans ORDER BY trans.[Date]')
                    
			");
        }

        /// <summary>
        /// Restores the definition without the UniqueId column. It uses ALTER PROCEDURE rather than
        /// drop-and-create, so the procedure must already exist, which holds after Up has run.
        /// ALTER also keeps the permissions already granted on the procedure. This body is plain
        /// SQL rather than an EXEC string, so its quotes are single. ALTER PROCEDURE is accepted
        /// because the preceding GO leaves it first in its batch.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each branch selects one kind of transaction for @itemId through an IN subquery over
            // its link table, so a transaction appears once even when several link rows tie it to
            // the item. The LEFT JOINs keep a transaction whose organization, office or
            // verification is missing, and return NULL names for it. Columns that a kind lacks are
            // filled with NULL or 0. Moves report MovedById as both issuer and receiver and have
            // no verification data. Only disposals carry MethodId, ActualDisposedDate and witness
            // verification, and a disposal with no DisposalUserId reports IssuedFromId 0.
            migrationBuilder.Sql($@"
            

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




			");
        }
    }
