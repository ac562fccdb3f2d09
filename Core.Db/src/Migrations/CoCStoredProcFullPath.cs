/*
 * Replaces the SQL Server stored procedure GetChainOfCustody, which takes an item id and returns
 * every check-in, check-out, move, transfer and disposal linked to that item as one result set
 * ordered by date. Up drops any existing procedure and then creates a definition in which check-in
 * rows carry their own LocationFullPath. Down drops it again and recreates a definition in which
 * check-in rows return NULL for that column. The two SQL bodies differ only in that column and in
 * how the CREATE is sent to the server. In each direction the drop must run before the create, and
 * each goes through its own MigrationBuilder.Sql call.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20210723151821_CoCStoredProcFullPath")]
    public partial class CoCStoredProcFullPath : Migration
    {
        /// <summary>
        /// Issues the conditional drop and then the create as two separate Sql operations. The
        /// order matters because CREATE PROCEDURE fails if a procedure named dbo.GetChainOfCustody
        /// already exists. The id in the Migration attribute is what EF Core stores in its
        /// migrations history table, and migrations are applied in the order of those ids, so the
        /// id must not change once the migration has been applied to a database.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
              // The name is interpolated into the OBJECT_ID check, the DROP and the CREATE, so all
              // three stay in step if it changes. Both SQL strings are verbatim interpolated
              // strings ($@), so any literal brace added to the SQL has to be doubled, and so does
              // any double quote; otherwise the string is cut short or text is taken as an
              // interpolation hole.
              var storedProc = "GetChainOfCustody";
            // OBJECT_ID with type 'P' returns NULL unless a stored procedure named
            // dbo.GetChainOfCustody exists, so the DROP runs only when there is a procedure to
            // drop. Up therefore succeeds on a database that already has the procedure and on one
            // that does not.
            var dropPass1 = $@"
                IF OBJECT_ID('dbo.{storedProc}', 'P') IS NOT NULL
                    DROP PROC dbo.{storedProc}
                ";
            // Sent as a separate command from the create, which keeps the DROP out of the batch
            // that defines the procedure. If the procedure is absent, the command has no effect.
            migrationBuilder.Sql(dropPass1);

            // CREATE PROCEDURE has to be the first statement in its batch in SQL Server, and
            // wrapping it in EXEC('...') runs it as a separate dynamic batch. Inside that quoted
            // argument every single quote in the procedure text is doubled: ''in'' reaches the
            // server as 'in', and IT''S in a comment arrives as IT'S. Any string literal added to
            // this body needs the same doubling. Otherwise the EXEC argument ends early and the
            // statement fails to parse.
            var createSql = $@"
                EXEC('CREATE PROCEDURE [dbo].[{storedProc}]
                    @itemId int
                AS
                --This stored procedure creates a view combining all the information needed for the Chain of Custody (CoC) view on the client
                    SELECT *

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
               
                                ";

            // Each call to the created procedure combines five SELECT branches, one per event
            // table (CheckIns, CheckOuts, Moves, Transfers, Disposals). Each branch keeps only the
            // events whose id appears in its link table (CheckInItems, CheckOutItems and so on)
            // with ItemId equal to @itemId. UNION matches columns by position. Every branch
            // returns the same 28 columns in the same order, and the output names come from the
            // first branch, so an alias in a later branch renames nothing. A new column has to be
            // added at the same position in all five branches.
            migrationBuilder.Sql(createSql);
        }

        /// <summary>
        /// Reverses Up by dropping the procedure and recreating the definition in which check-in
        /// rows return NULL for LocationFullPath. After a rollback, move rows are therefore the
        /// only ones that carry a full location path. The same drop-then-create order as in Up
        /// applies, for the same reason.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

              // This is the same name as in Up. The existence check and the CREATE below both read
              // this variable, so they cannot refer to different procedures.
              var storedProc = "GetChainOfCustody";
            // The existence check is the same as in Up, so the drop step does not fail whether or
            // not the procedure is present when Down runs.
            var dropPass1 = $@"
                IF OBJECT_ID('dbo.{storedProc}', 'P') IS NOT NULL
                    DROP PROC dbo.{storedProc}
                ";
            // Executed on its own, ahead of the create. The CREATE below is not wrapped in EXEC,
            // so it relies on being the first statement of the separate command issued by the next
            // Sql call. A DROP placed in the same string before it would make the CREATE fail.
            migrationBuilder.Sql(dropPass1);

            // Unlike in Up, this CREATE PROCEDURE text is sent directly, so string literals use
            // single quotes ('in', 'out') rather than the doubled quotes that EXEC needs. Copying
            // SQL between the two bodies therefore requires converting the quoting. Constants fill
            // the columns that a table lacks. Moves set both IssuedFromId and IssuedToId to
            // MovedById and return NULL for every verification column. Check-ins give NULL for
            // ReasonId, while moves, transfers and disposals give 0. MethodId is 0 in every branch
            // except disposals. The four issuedFrom/issuedTo org and office name columns are NULL
            // in all five branches.
            var createSql = $@"
                CREATE PROCEDURE [dbo].[{storedProc}]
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

                    ) trans ORDER BY trans.[Date]
               
                                ";

            // ORDER BY trans.[Date] sits on the outer SELECT over the derived table trans, which
            // sorts all five event types together by ascending date. SQL Server rejects ORDER BY
            // inside a derived table unless TOP is used, so the sort cannot move into a branch.
            // Rows with equal dates come back in no guaranteed order. Because the branches are
            // joined with UNION rather than UNION ALL, rows identical in all 28 columns are
            // returned only once. An item with no linked events yields an empty result set. In
            // disposal rows, a NULL DisposalUserId is turned into 0 by COALESCE.
            migrationBuilder.Sql(createSql);
        }
    }
}
