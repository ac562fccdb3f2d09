/*
 * Changes the uniqueness rules across the tracker schema as an Entity Framework Core migration. Up
 * removes alternate-key unique constraints and several plain SortOrder indexes, then recreates
 * each name as a unique index. Many of those indexes are filtered so that rows holding NULL are
 * left out. Down drops those unique indexes and recreates every name as an ordinary non-unique
 * index, so after Down no uniqueness is enforced on these columns. Both directions also overwrite
 * the stamps, password hash and last-password-change time of one seeded AspNetUsers row with fixed
 * literals. In each direction every drop runs before any create, because each new index reuses the
 * exact name of the object it replaces.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Core.Db.Migrations
{
    [DbContext(typeof(TrackerContext))]
    [Migration("20211221163634_location-inactive-translation")]
    public partial class locationinactivetranslation : Migration
    {
        /// <summary>
        /// Runs in three phases: drop the old uniqueness objects, rewrite the seeded user row, then
        /// create the unique indexes. Each CreateIndex reuses a name dropped above, so moving a
        /// create above its drop would fail because the name is already in use. Each unique create
        /// is checked against the rows already stored. For example, if two Location rows share
        /// SortOrder 3, the Location SortOrder create fails and the migration stops there.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Alternate keys are removed with DropUniqueConstraint, while the SortOrder entries
            // use DropIndex. The call has to match the kind of object that exists: SQL Server will
            // not remove a constraint's index with DROP INDEX, nor a plain index with DROP
            // CONSTRAINT.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_Language_LanguageKey",
                table: "Language");

            // Language SortOrder had only a plain index, so two languages could share a sort
            // value. The unique index created below rejects such pairs, while rows whose SortOrder
            // is NULL stay exempt through its filter.
            migrationBuilder.DropIndex(
                name: "IX_Language_SortOrder",
                table: "Language");

            // Recreated below as a unique index with no filter. ItemTypeDomainKey stays unique,
            // but NULL then counts as an ordinary value and may appear in at most one row.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemTypeDomain_ItemTypeDomainKey",
                table: "ItemTypeDomain");

            // ItemNumber comes back as a filtered unique index. Any number of items may have no
            // number, but two items with the same non-NULL number are rejected.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_Item_ItemNumber",
                table: "Item");

            // HubRequestNumber follows the ItemNumber pattern: dropped as a constraint, then
            // recreated as a unique index filtered to non-NULL values.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_HubRequest_HubRequestNumber",
                table: "HubRequest");

            // The column here is CategoryKey, not ItemCategoryKey. The drop, the create below and
            // the drop in Down all use this exact name and column.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemCategory_CategoryKey",
                table: "ItemCategory");

            // This is the second plain SortOrder index, here on ItemCategory. It becomes a
            // NULL-filtered unique index, so existing duplicate non-NULL sort orders would block
            // the create below.
            migrationBuilder.DropIndex(
                name: "IX_ItemCategory_SortOrder",
                table: "ItemCategory");

            // The rule covers the pair (ItemId, LocationId). An item may sit at many locations and
            // a location may hold many items, but each pairing only once. It is recreated without
            // a filter.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemLocation_ItemId_LocationId",
                table: "ItemLocation");

            // LocationKey is recreated unfiltered, unlike the keys of Language and ItemCategory.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_Location_LocationKey",
                table: "Location");

            // Until now this was a plain index. After Up, Location SortOrder is unique with no
            // filter: duplicate values make the create fail, and if the column allows NULL only
            // one row may hold it.
            migrationBuilder.DropIndex(
                name: "IX_Location_SortOrder",
                table: "Location");

            // The translation tables share one rule: the pair of parent id and LanguageId is
            // unique. That allows one translation per parent per language, for example one row for
            // Location 5 in Language 2.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_LocationTranslation_LocationId_LanguageId",
                table: "LocationTranslation");

            // Item permission translations get the same parent-and-language pairing, recreated
            // below without a filter.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemPermissionTranslation_ItemPermissionId_LanguageId",
                table: "ItemPermissionTranslation");

            // ManufacturerKey, ItemTypeKey, ItemUpdateTypeKey, RoleKey and DepartmentKey all
            // return as unique indexes filtered on IS NOT NULL. Each of those tables may therefore
            // hold many rows without a key.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_Manufacturer_ManufacturerKey",
                table: "Manufacturer");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemType_ItemTypeKey",
                table: "ItemType");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemUpdateType_ItemUpdateTypeKey",
                table: "ItemUpdateType");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_Role_RoleKey",
                table: "Role");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_Department_DepartmentKey",
                table: "Department");

            // Task type translations use the same per-language pairing as the other translation
            // tables and are recreated unfiltered.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_TaskTypeTranslation_TaskTypeId_LanguageId",
                table: "TaskTypeTranslation");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_HubRequestStatusTranslation_HubRequestStatusId_LanguageId",
                table: "HubRequestStatusTranslation");

            // HubRequestStatus has both a key constraint and a plain SortOrder index. Both come
            // back below as NULL-filtered unique indexes.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_HubRequestStatus_HubRequestStatusKey",
                table: "HubRequestStatus");

            migrationBuilder.DropIndex(
                name: "IX_HubRequestStatus_SortOrder",
                table: "HubRequestStatus");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemCategoryTranslation_ItemCategoryId_LanguageId",
                table: "ItemCategoryTranslation");

            // ItemCategoryTranslation carries two unique rules: one on (ItemCategoryId,
            // LanguageId) and one on (ItemCategoryTranslationKey, LanguageId). Both are dropped so
            // that both names are free for the creates below.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemCategoryTranslation_ItemCategoryTranslationKey_LanguageId",
                table: "ItemCategoryTranslation");

            // Three-column rule: a row counts as a duplicate only when its key, LabelId and ItemId
            // all match another row.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemTranslationLabel_ItemTranslationLabelKey_LabelId_ItemId",
                table: "ItemTranslationLabel");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemUpdateLocation_ItemUpdateLocationKey",
                table: "ItemUpdateLocation");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemUpdate_ItemUpdateKey",
                table: "ItemUpdate");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemUpdateItemPermission_ItemUpdateId_ItemPermissionId",
                table: "ItemUpdateItemPermission");

            // The name ends in a tilde and does not spell out its last column. The drop here, the
            // create below and the drop in Down all use this exact string, and an index is found
            // only by a name that matches exactly.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemUpdateItemUpdateLocation_ItemUpdateId_ItemUpdateLocation~",
                table: "ItemUpdateItemUpdateLocation");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemTranslationTag_ItemTranslationTagKey",
                table: "ItemTranslationTag");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemUpdateImage_ItemUpdateId_ImageId",
                table: "ItemUpdateImage");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemUpdateTranslation_ItemUpdateId_LanguageId",
                table: "ItemUpdateTranslation");

            // ItemUpdateTranslationTag links an update to a tag. The pair (ItemUpdateId,
            // ItemTranslationTagId) returns below as an unfiltered unique index, so the same tag
            // is attached to one update only once.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_ItemUpdateTranslationTag_ItemUpdateId_ItemTranslationTagId",
                table: "ItemUpdateTranslationTag");

            migrationBuilder.DropUniqueConstraint(
                name: "IX_HubRequestType_HubRequestTypeKey",
                table: "HubRequestType");

            // This is the last drop. From here until the matching creates run, none of these named
            // rules is enforced.
            migrationBuilder.DropUniqueConstraint(
                name: "IX_HubRequestTypeTranslation_HubRequestTypeId_LanguageId",
                table: "HubRequestTypeTranslation");

            // Rewrites four columns of one AspNetUsers row, located only by its Id. The values are
            // literals, so Up sets the same stamps and hash on every database, whatever the row
            // held before. The last-password-change value is a local-kind DateTime with extra
            // ticks added, so it carries sub-millisecond precision.
            migrationBuilder.UpdateData(
                table: "AspNetUsers",
                keyColumn: "Id",
                keyValue: "0ea3630d-df6f-4a61-9303-08870d432267",
                columns: new[] { "ConcurrencyStamp", "LastPasswordChange", "PasswordHash", "SecurityStamp" },
                values: new object[] { "dbea51f0-7bb7-4f54-9e7f-9b3045a543ad", new DateTime(2021, 12, 21, 10, 36, 33, 761, DateTimeKind.Local).AddTicks(3526), "<PASSWORD_HASH>", "b57b8d7d-46fd-44d3-bf9d-be334a18bd3d" });

            // The WHERE filter limits the index to rows that have a LanguageKey. Two languages
            // with NULL keys are both allowed, while two with the same key are rejected. The
            // brackets are SQL Server identifier quoting.
            migrationBuilder.CreateIndex(
                name: "IX_Language_LanguageKey",
                table: "Language",
                column: "LanguageKey",
                unique: true,
                filter: "[LanguageKey] IS NOT NULL");

            // Language SortOrder is now enforced. Two languages with sort order 1 cannot coexist,
            // but any number of languages may leave SortOrder NULL.
            migrationBuilder.CreateIndex(
                name: "IX_Language_SortOrder",
                table: "Language",
                column: "SortOrder",
                unique: true,
                filter: "[SortOrder] IS NOT NULL");

            // No filter, so SQL Server treats NULL as a value here, and only one ItemTypeDomain
            // row may have a NULL key.
            migrationBuilder.CreateIndex(
                name: "IX_ItemTypeDomain_ItemTypeDomainKey",
                table: "ItemTypeDomain",
                column: "ItemTypeDomainKey",
                unique: true);

            // A unique constraint cannot carry a WHERE filter. The NULL-exempt rule for ItemNumber
            // can therefore exist only as a filtered unique index like this one.
            migrationBuilder.CreateIndex(
                name: "IX_Item_ItemNumber",
                table: "Item",
                column: "ItemNumber",
                unique: true,
                filter: "[ItemNumber] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_HubRequest_HubRequestNumber",
                table: "HubRequest",
                column: "HubRequestNumber",
                unique: true,
                filter: "[HubRequestNumber] IS NOT NULL");

            // The filtered unique index uses the CategoryKey column, matching the name dropped
            // above.
            migrationBuilder.CreateIndex(
                name: "IX_ItemCategory_CategoryKey",
                table: "ItemCategory",
                column: "CategoryKey",
                unique: true,
                filter: "[CategoryKey] IS NOT NULL");

            // ItemCategory SortOrder follows the Language pattern: unique among non-NULL values
            // only.
            migrationBuilder.CreateIndex(
                name: "IX_ItemCategory_SortOrder",
                table: "ItemCategory",
                column: "SortOrder",
                unique: true,
                filter: "[SortOrder] IS NOT NULL");

            // Composite unique index without a filter. The pair (ItemId 7, LocationId 2) may be
            // stored once, and a second row with the same pair fails on insert.
            migrationBuilder.CreateIndex(
                name: "IX_ItemLocation_ItemId_LocationId",
                table: "ItemLocation",
                columns: new[] { "ItemId", "LocationId" },
                unique: true);

            // Location's key and SortOrder are unique with no filter. Existing rows must already
            // be distinct in both columns, or these creates fail.
            migrationBuilder.CreateIndex(
                name: "IX_Location_LocationKey",
                table: "Location",
                column: "LocationKey",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Location_SortOrder",
                table: "Location",
                column: "SortOrder",
                unique: true);

            // Allows one translation per location per language. Both columns are in the key, so
            // the same location may still have rows for several languages.
            migrationBuilder.CreateIndex(
                name: "IX_LocationTranslation_LocationId_LanguageId",
                table: "LocationTranslation",
                columns: new[] { "LocationId", "LanguageId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ItemPermissionTranslation_ItemPermissionId_LanguageId",
                table: "ItemPermissionTranslation",
                columns: new[] { "ItemPermissionId", "LanguageId" },
                unique: true);

            // From Manufacturer through Department, each single-key index is filtered. A table may
            // keep any number of rows with a NULL key, but never two rows with the same key.
            migrationBuilder.CreateIndex(
                name: "IX_Manufacturer_ManufacturerKey",
                table: "Manufacturer",
                column: "ManufacturerKey",
                unique: true,
                filter: "[ManufacturerKey] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_ItemType_ItemTypeKey",
                table: "ItemType",
                column: "ItemTypeKey",
                unique: true,
                filter: "[ItemTypeKey] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateType_ItemUpdateTypeKey",
                table: "ItemUpdateType",
                column: "ItemUpdateTypeKey",
                unique: true,
                filter: "[ItemUpdateTypeKey] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_Role_RoleKey",
                table: "Role",
                column: "RoleKey",
                unique: true,
                filter: "[RoleKey] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_Department_DepartmentKey",
                table: "Department",
                column: "DepartmentKey",
                unique: true,
                filter: "[DepartmentKey] IS NOT NULL");

            // The unfiltered pair means a task type may have at most one translation per language.
            migrationBuilder.CreateIndex(
                name: "IX_TaskTypeTranslation_TaskTypeId_LanguageId",
                table: "TaskTypeTranslation",
                columns: new[] { "TaskTypeId", "LanguageId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_HubRequestStatusTranslation_HubRequestStatusId_LanguageId",
                table: "HubRequestStatusTranslation",
                columns: new[] { "HubRequestStatusId", "LanguageId" },
                unique: true);

            // HubRequestStatus key and SortOrder are both filtered, so rows without either value
            // are not constrained by these two indexes.
            migrationBuilder.CreateIndex(
                name: "IX_HubRequestStatus_HubRequestStatusKey",
                table: "HubRequestStatus",
                column: "HubRequestStatusKey",
                unique: true,
                filter: "[HubRequestStatusKey] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_HubRequestStatus_SortOrder",
                table: "HubRequestStatus",
                column: "SortOrder",
                unique: true,
                filter: "[SortOrder] IS NOT NULL");

            // The first of two unique indexes on ItemCategoryTranslation. It is unfiltered and
            // limits each category to one row per language.
            migrationBuilder.CreateIndex(
                name: "IX_ItemCategoryTranslation_ItemCategoryId_LanguageId",
                table: "ItemCategoryTranslation",
                columns: new[] { "ItemCategoryId", "LanguageId" },
                unique: true);

            // The filter tests only the first column. Rows with a NULL ItemCategoryTranslationKey
            // are left out whatever their LanguageId, and the key-and-language pair must be unique
            // among the remaining rows.
            migrationBuilder.CreateIndex(
                name: "IX_ItemCategoryTranslation_ItemCategoryTranslationKey_LanguageId",
                table: "ItemCategoryTranslation",
                columns: new[] { "ItemCategoryTranslationKey", "LanguageId" },
                unique: true,
                filter: "[ItemCategoryTranslationKey] IS NOT NULL");

            // Unfiltered three-column unique index. The same label key may repeat for different
            // items or labels, but not for the same combination.
            migrationBuilder.CreateIndex(
                name: "IX_ItemTranslationLabel_ItemTranslationLabelKey_LabelId_ItemId",
                table: "ItemTranslationLabel",
                columns: new[] { "ItemTranslationLabelKey", "LabelId", "ItemId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateLocation_ItemUpdateLocationKey",
                table: "ItemUpdateLocation",
                column: "ItemUpdateLocationKey",
                unique: true,
                filter: "[ItemUpdateLocationKey] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdate_ItemUpdateKey",
                table: "ItemUpdate",
                column: "ItemUpdateKey",
                unique: true,
                filter: "[ItemUpdateKey] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateItemPermission_ItemUpdateId_ItemPermissionId",
                table: "ItemUpdateItemPermission",
                columns: new[] { "ItemUpdateId", "ItemPermissionId" },
                unique: true);

            // The column list names ItemUpdateLocationId even though the index name stops short.
            // The name is only an identifier and does not have to spell out its columns.
            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateItemUpdateLocation_ItemUpdateId_ItemUpdateLocation~",
                table: "ItemUpdateItemUpdateLocation",
                columns: new[] { "ItemUpdateId", "ItemUpdateLocationId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ItemTranslationTag_ItemTranslationTagKey",
                table: "ItemTranslationTag",
                column: "ItemTranslationTagKey",
                unique: true,
                filter: "[ItemTranslationTagKey] IS NOT NULL");

            // Each image can be attached to a given item update only once.
            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateImage_ItemUpdateId_ImageId",
                table: "ItemUpdateImage",
                columns: new[] { "ItemUpdateId", "ImageId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateTranslation_ItemUpdateId_LanguageId",
                table: "ItemUpdateTranslation",
                columns: new[] { "ItemUpdateId", "LanguageId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateTranslationTag_ItemUpdateId_ItemTranslationTagId",
                table: "ItemUpdateTranslationTag",
                columns: new[] { "ItemUpdateId", "ItemTranslationTagId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_HubRequestType_HubRequestTypeKey",
                table: "HubRequestType",
                column: "HubRequestTypeKey",
                unique: true,
                filter: "[HubRequestTypeKey] IS NOT NULL");

            // This is the last create. After Up completes, every name dropped at the start exists
            // again as a unique index.
            migrationBuilder.CreateIndex(
                name: "IX_HubRequestTypeTranslation_HubRequestTypeId_LanguageId",
                table: "HubRequestTypeTranslation",
                columns: new[] { "HubRequestTypeId", "LanguageId" },
                unique: true);
        }

        /// <summary>
        /// Reverses Up: drops the unique indexes, restores the seeded user row to earlier literals,
        /// and recreates each name with neither the unique flag nor a filter. It adds back no
        /// unique constraints. After Down, any of these columns can hold duplicates, for example
        /// two Location rows with the same LocationKey.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // DropIndex is used for every name, including those that were unique constraints
            // before Up, because Up recreated all of them as indexes.
            migrationBuilder.DropIndex(
                name: "IX_Language_LanguageKey",
                table: "Language");

            migrationBuilder.DropIndex(
                name: "IX_Language_SortOrder",
                table: "Language");

            migrationBuilder.DropIndex(
                name: "IX_ItemTypeDomain_ItemTypeDomainKey",
                table: "ItemTypeDomain");

            migrationBuilder.DropIndex(
                name: "IX_Item_ItemNumber",
                table: "Item");

            migrationBuilder.DropIndex(
                name: "IX_HubRequest_HubRequestNumber",
                table: "HubRequest");

            migrationBuilder.DropIndex(
                name: "IX_ItemCategory_CategoryKey",
                table: "ItemCategory");

            migrationBuilder.DropIndex(
                name: "IX_ItemCategory_SortOrder",
                table: "ItemCategory");

            migrationBuilder.DropIndex(
                name: "IX_ItemLocation_ItemId_LocationId",
                table: "ItemLocation");

            migrationBuilder.DropIndex(
                name: "IX_Location_LocationKey",
                table: "Location");

            migrationBuilder.DropIndex(
                name: "IX_Location_SortOrder",
                table: "Location");

            migrationBuilder.DropIndex(
                name: "IX_LocationTranslation_LocationId_LanguageId",
                table: "LocationTranslation");

            migrationBuilder.DropIndex(
                name: "IX_ItemPermissionTranslation_ItemPermissionId_LanguageId",
                table: "ItemPermissionTranslation");

            migrationBuilder.DropIndex(
                name: "IX_Manufacturer_ManufacturerKey",
                table: "Manufacturer");

            migrationBuilder.DropIndex(
                name: "IX_ItemType_ItemTypeKey",
                table: "ItemType");

            migrationBuilder.DropIndex(
                name: "IX_ItemUpdateType_ItemUpdateTypeKey",
                table: "ItemUpdateType");

            migrationBuilder.DropIndex(
                name: "IX_Role_RoleKey",
                table: "Role");

            migrationBuilder.DropIndex(
                name: "IX_Department_DepartmentKey",
                table: "Department");

            migrationBuilder.DropIndex(
                name: "IX_TaskTypeTranslation_TaskTypeId_LanguageId",
                table: "TaskTypeTranslation");

            migrationBuilder.DropIndex(
                name: "IX_HubRequestStatusTranslation_HubRequestStatusId_LanguageId",
                table: "HubRequestStatusTranslation");

            migrationBuilder.DropIndex(
                name: "IX_HubRequestStatus_HubRequestStatusKey",
                table: "HubRequestStatus");

            migrationBuilder.DropIndex(
                name: "IX_HubRequestStatus_SortOrder",
                table: "HubRequestStatus");

            migrationBuilder.DropIndex(
                name: "IX_ItemCategoryTranslation_ItemCategoryId_LanguageId",
                table: "ItemCategoryTranslation");

            // Both ItemCategoryTranslation indexes are dropped here, before either is recreated
            // further down.
            migrationBuilder.DropIndex(
                name: "IX_ItemCategoryTranslation_ItemCategoryTranslationKey_LanguageId",
                table: "ItemCategoryTranslation");

            migrationBuilder.DropIndex(
                name: "IX_ItemTranslationLabel_ItemTranslationLabelKey_LabelId_ItemId",
                table: "ItemTranslationLabel");

            migrationBuilder.DropIndex(
                name: "IX_ItemUpdateLocation_ItemUpdateLocationKey",
                table: "ItemUpdateLocation");

            migrationBuilder.DropIndex(
                name: "IX_ItemUpdate_ItemUpdateKey",
                table: "ItemUpdate");

            migrationBuilder.DropIndex(
                name: "IX_ItemUpdateItemPermission_ItemUpdateId_ItemPermissionId",
                table: "ItemUpdateItemPermission");

            // The truncated name must match the one Up created exactly, or this drop cannot find
            // the index.
            migrationBuilder.DropIndex(
                name: "IX_ItemUpdateItemUpdateLocation_ItemUpdateId_ItemUpdateLocation~",
                table: "ItemUpdateItemUpdateLocation");

            migrationBuilder.DropIndex(
                name: "IX_ItemTranslationTag_ItemTranslationTagKey",
                table: "ItemTranslationTag");

            migrationBuilder.DropIndex(
                name: "IX_ItemUpdateImage_ItemUpdateId_ImageId",
                table: "ItemUpdateImage");

            migrationBuilder.DropIndex(
                name: "IX_ItemUpdateTranslation_ItemUpdateId_LanguageId",
                table: "ItemUpdateTranslation");

            migrationBuilder.DropIndex(
                name: "IX_ItemUpdateTranslationTag_ItemUpdateId_ItemTranslationTagId",
                table: "ItemUpdateTranslationTag");

            migrationBuilder.DropIndex(
                name: "IX_HubRequestType_HubRequestTypeKey",
                table: "HubRequestType");

            // This is the last drop in Down. None of the named indexes exists until the creates
            // below run.
            migrationBuilder.DropIndex(
                name: "IX_HubRequestTypeTranslation_HubRequestTypeId_LanguageId",
                table: "HubRequestTypeTranslation");

            // Puts back the stamps, hash and password-change time written into this migration. As
            // in Up, the row is found only by its Id, and the values are fixed literals rather
            // than whatever the row held before Up ran.
            migrationBuilder.UpdateData(
                table: "AspNetUsers",
                keyColumn: "Id",
                keyValue: "0ea3630d-df6f-4a61-9303-08870d432267",
                columns: new[] { "ConcurrencyStamp", "LastPasswordChange", "PasswordHash", "SecurityStamp" },
                values: new object[] { "9f2b6907-4b23-4ed2-9ec3-230cd02af7bc", new DateTime(2021, 10, 11, 15, 4, 38, 68, DateTimeKind.Local).AddTicks(6972), "<PASSWORD_HASH>", "fb417bea-be65-4dcb-a4dd-17aef0f11bbd" });

            // Recreated without the unique flag or a filter, so this index only supports lookups
            // on LanguageKey and accepts both duplicates and NULLs.
            migrationBuilder.CreateIndex(
                name: "IX_Language_LanguageKey",
                table: "Language",
                column: "LanguageKey");

            migrationBuilder.CreateIndex(
                name: "IX_Language_SortOrder",
                table: "Language",
                column: "SortOrder");

            migrationBuilder.CreateIndex(
                name: "IX_ItemTypeDomain_ItemTypeDomainKey",
                table: "ItemTypeDomain",
                column: "ItemTypeDomainKey");

            migrationBuilder.CreateIndex(
                name: "IX_Item_ItemNumber",
                table: "Item",
                column: "ItemNumber");

            migrationBuilder.CreateIndex(
                name: "IX_HubRequest_HubRequestNumber",
                table: "HubRequest",
                column: "HubRequestNumber");

            migrationBuilder.CreateIndex(
                name: "IX_ItemCategory_CategoryKey",
                table: "ItemCategory",
                column: "CategoryKey");

            migrationBuilder.CreateIndex(
                name: "IX_ItemCategory_SortOrder",
                table: "ItemCategory",
                column: "SortOrder");

            // Composite indexes come back as plain indexes with the same column order. A lookup by
            // ItemId alone can still use the leading column, but the pair is no longer held
            // unique.
            migrationBuilder.CreateIndex(
                name: "IX_ItemLocation_ItemId_LocationId",
                table: "ItemLocation",
                columns: new[] { "ItemId", "LocationId" });

            migrationBuilder.CreateIndex(
                name: "IX_Location_LocationKey",
                table: "Location",
                column: "LocationKey");

            migrationBuilder.CreateIndex(
                name: "IX_Location_SortOrder",
                table: "Location",
                column: "SortOrder");

            migrationBuilder.CreateIndex(
                name: "IX_LocationTranslation_LocationId_LanguageId",
                table: "LocationTranslation",
                columns: new[] { "LocationId", "LanguageId" });

            migrationBuilder.CreateIndex(
                name: "IX_ItemPermissionTranslation_ItemPermissionId_LanguageId",
                table: "ItemPermissionTranslation",
                columns: new[] { "ItemPermissionId", "LanguageId" });

            migrationBuilder.CreateIndex(
                name: "IX_Manufacturer_ManufacturerKey",
                table: "Manufacturer",
                column: "ManufacturerKey");

            migrationBuilder.CreateIndex(
                name: "IX_ItemType_ItemTypeKey",
                table: "ItemType",
                column: "ItemTypeKey");

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateType_ItemUpdateTypeKey",
                table: "ItemUpdateType",
                column: "ItemUpdateTypeKey");

            migrationBuilder.CreateIndex(
                name: "IX_Role_RoleKey",
                table: "Role",
                column: "RoleKey");

            migrationBuilder.CreateIndex(
                name: "IX_Department_DepartmentKey",
                table: "Department",
                column: "DepartmentKey");

            migrationBuilder.CreateIndex(
                name: "IX_TaskTypeTranslation_TaskTypeId_LanguageId",
                table: "TaskTypeTranslation",
                columns: new[] { "TaskTypeId", "LanguageId" });

            migrationBuilder.CreateIndex(
                name: "IX_HubRequestStatusTranslation_HubRequestStatusId_LanguageId",
                table: "HubRequestStatusTranslation",
                columns: new[] { "HubRequestStatusId", "LanguageId" });

            // HubRequestStatus key and SortOrder return as plain indexes, so two statuses may
            // again share a sort order.
            migrationBuilder.CreateIndex(
                name: "IX_HubRequestStatus_HubRequestStatusKey",
                table: "HubRequestStatus",
                column: "HubRequestStatusKey");

            migrationBuilder.CreateIndex(
                name: "IX_HubRequestStatus_SortOrder",
                table: "HubRequestStatus",
                column: "SortOrder");

            migrationBuilder.CreateIndex(
                name: "IX_ItemCategoryTranslation_ItemCategoryId_LanguageId",
                table: "ItemCategoryTranslation",
                columns: new[] { "ItemCategoryId", "LanguageId" });

            // The key-and-language index is recreated without the IS NOT NULL filter, so rows with
            // a NULL key are indexed again.
            migrationBuilder.CreateIndex(
                name: "IX_ItemCategoryTranslation_ItemCategoryTranslationKey_LanguageId",
                table: "ItemCategoryTranslation",
                columns: new[] { "ItemCategoryTranslationKey", "LanguageId" });

            migrationBuilder.CreateIndex(
                name: "IX_ItemTranslationLabel_ItemTranslationLabelKey_LabelId_ItemId",
                table: "ItemTranslationLabel",
                columns: new[] { "ItemTranslationLabelKey", "LabelId", "ItemId" });

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateLocation_ItemUpdateLocationKey",
                table: "ItemUpdateLocation",
                column: "ItemUpdateLocationKey");

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdate_ItemUpdateKey",
                table: "ItemUpdate",
                column: "ItemUpdateKey");

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateItemPermission_ItemUpdateId_ItemPermissionId",
                table: "ItemUpdateItemPermission",
                columns: new[] { "ItemUpdateId", "ItemPermissionId" });

            // This uses the same truncated name as the create in Up.
            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateItemUpdateLocation_ItemUpdateId_ItemUpdateLocation~",
                table: "ItemUpdateItemUpdateLocation",
                columns: new[] { "ItemUpdateId", "ItemUpdateLocationId" });

            migrationBuilder.CreateIndex(
                name: "IX_ItemTranslationTag_ItemTranslationTagKey",
                table: "ItemTranslationTag",
                column: "ItemTranslationTagKey");

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateImage_ItemUpdateId_ImageId",
                table: "ItemUpdateImage",
                columns: new[] { "ItemUpdateId", "ImageId" });

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateTranslation_ItemUpdateId_LanguageId",
                table: "ItemUpdateTranslation",
                columns: new[] { "ItemUpdateId", "LanguageId" });

            migrationBuilder.CreateIndex(
                name: "IX_ItemUpdateTranslationTag_ItemUpdateId_ItemTranslationTagId",
                table: "ItemUpdateTranslationTag",
                columns: new[] { "ItemUpdateId", "ItemTranslationTagId" });

            migrationBuilder.CreateIndex(
                name: "IX_HubRequestType_HubRequestTypeKey",
                table: "HubRequestType",
                column: "HubRequestTypeKey");

            // Final create: every name used in Up now exists as a plain non-unique index.
            migrationBuilder.CreateIndex(
                name: "IX_HubRequestTypeTranslation_HubRequestTypeId_LanguageId",
                table: "HubRequestTypeTranslation",
                columns: new[] { "HubRequestTypeId", "LanguageId" });
        }
    }
}
