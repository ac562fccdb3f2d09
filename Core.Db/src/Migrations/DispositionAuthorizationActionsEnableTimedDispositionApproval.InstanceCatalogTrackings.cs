/*
 * Adds two columns through an Entity Framework Core migration tied to TrackerContext. Up adds a
 * nullable Guid column on InstanceCatalogTrackings, indexes it and makes it a foreign key to
 * InstanceCatalogDispositionAuthorizationActions.Id. It also adds a non-null bit flag on
 * InstanceCatalogs. Down undoes these steps in reverse order.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TrackerContext))]
    [Migration("20230720151018_DispositionAuthorizationActionsEnableTimedDispositionApproval")]
    public partial class DispositionAuthorizationActionsEnableTimedDispositionApproval : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Being nullable with a null default lets existing tracking rows keep no reference
            // until one is set.
            migrationBuilder.AddColumn<Guid>(
                name: "LastReviewedForInstanceCatalogDispositionAuthorizationActionId",
                table: "InstanceCatalogTrackings",
                type: "uniqueidentifier",
                nullable: true,
                defaultValue: null);

            // A non-null column needs a default so existing catalog rows can be filled; each one
            // gets false, which leaves timed approval off.
            migrationBuilder.AddColumn<bool>(
                name: "EnableTimedDispositionApproval",
                table: "InstanceCatalogs",
                type: "bit",
                nullable: false,
                defaultValue: false,
                comment: "Enable Timed Approval of Dispostion / Destruction Authorization");

            migrationBuilder.CreateIndex(
                name: "IX_InstanceCatalogTrackings_LastReviewedForInstanceCatalogDispositionAuthorizationActionId",
                table: "InstanceCatalogTrackings",
                column: "LastReviewedForInstanceCatalogDispositionAuthorizationActionId");

            // Restrict makes deleting an authorization action fail while any tracking row still
            // points to it, rather than cascading or clearing the reference.
            migrationBuilder.AddForeignKey(
                name: "FK_InstanceCatalogTrackings_InstanceCatalogDispositionAuthorizationActions_LastReviewedForInstanceCatalogDispositionAuthorizationActionId",
                table: "InstanceCatalogTrackings",
                column: "LastReviewedForInstanceCatalogDispositionAuthorizationActionId",
                principalTable: "InstanceCatalogDispositionAuthorizationActions",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint is removed before its column, since the database will not drop a
            // column still bound by a foreign key.
            migrationBuilder.DropForeignKey(
                name: "FK_InstanceCatalogTrackings_InstanceCatalogDispositionAuthorizationActions_LastReviewedForInstanceCatalogDispositionAuthorizationActionId",
                table: "InstanceCatalogTrackings");

            migrationBuilder.DropIndex(
                name: "IX_InstanceCatalogTrackings_LastReviewedForInstanceCatalogDispositionAuthorizationActionId",
                table: "InstanceCatalogTrackings");

            // Dropping the column discards any stored action references.
            migrationBuilder.DropColumn(
                name: "LastReviewedForInstanceCatalogDispositionAuthorizationActionId",
                table: "InstanceCatalogTrackings");

            // Rolling back loses every catalog's flag value.
            migrationBuilder.DropColumn(
                name: "EnableTimedDispositionApproval",
                table: "InstanceCatalogs");
        }
    }
}
