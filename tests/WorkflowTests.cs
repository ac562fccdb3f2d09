/*
 * Tests WorkflowValidator and CustomFormFieldHelper over forms built by Seed. Seed links four
 * forms to the first organization, varying the owner, the shared flag and the active flag, and
 * Fields3 gives every form a date, a select list and a signature field. The validator test changes
 * one property of an otherwise valid workflow on each call and checks the message. The field test
 * shows which forms contribute "Form > Field" names and the values those fields offer.
 */
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Models.WorkflowUtils;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Backend.Tests;

public class WorkflowTests : SqliteTests
{
    /// <summary>
    /// The signature field never appears in the helper's field list, which holds only Colour and
    /// Due Date.
    /// </summary>
    private const string Fields3 = """{"fields":[{"type":"date","displayName":"Due Date"},{"type":"SelectList","displayName":"Colour","options":[{"value":"r","text":"Red"}]},{"type":"signature","displayName":"Sign"}]}""";

    /// <summary>Org with an office and an item form "Intake"; org2 shares "Interview" and owns an office.</summary>
    private (Organization org, Office office, Office office2) Seed(TrackerContext db)
    {
        var (org, office) = TrackerContextTests.AddOrganization(db);
        var (org2, office2) = TrackerContextTests.AddOrganization(db, "Org2");
        db.ModelTypeModels.Add(new ModelTypeModel { Id = (long)ModelType.Items, Name = "Items" });
        // Every form is linked to org, not to its owner, with the given active flag.
        Form NewForm(string name, Organization owner, bool shared, bool active)
        {
            var form = new Form { Name = name, Schema = Fields3, OrganizationId = owner.Id, ModelTypeId = (long)ModelType.Items, IsSharedForm = shared };
            db.OrganizationForms.Add(new OrganizationForm { OrganizationId = org.Id, Form = form, IsActive = active });
            return form;
        }
        // Intake is owned and active, Interview is shared by org2, Inventory is inactive, and
        // Inquiry belongs to org2 without being shared.
        NewForm("Intake", org, false, true);
        NewForm("Interview", org2, true, true);
        NewForm("Inventory", org, false, false);
        NewForm("Inquiry", org2, false, true);
        db.SaveChangesNoHistory();
        return (org, office, office2);
    }

    [Fact]
    public void WorkflowValidator_AcceptsAValidWorkflowAndReportsTheBrokenRule()
    {
        using var db = dbFactory();
        var (org, office, office2) = Seed(db);
        var admin = TrackerContextTests.NewUser(org, office, "admin");
        admin.IsAdmin = true;
        var clerk = TrackerContextTests.NewUser(org, office, "clerk");
        db.Users.AddRange(admin, clerk);
        db.SaveChangesNoHistory();
        var validator = new WorkflowValidator(new CustomFormFieldHelper(dbFactory));
        // With no change the workflow validates cleanly; a userId of 0 means the admin validates.
        string Check(Action<Workflow> change, long userId = 0)
        {
            var w = new Workflow
            {
                Name = "Due soon", Type = WorkflowTypeEnum.Items, ExecutionType = ExecutionTypeEnum.CustomFieldEdited,
                ExecutionEditedFieldName = "Intake > Due Date", ActionTask = true, TaskTemplateId = 1,
                UsersSelected = { new WorkflowUser() }, FilterByOffice = true, OfficesSelected = { new WorkflowOffice { OfficeId = office.Id } },
                WorkflowFilters = { new WorkflowFilter { RecordSelectionFilter = RecordSelectionFilterEnum.CriteriaCustomField, RecordSelectionFilterFieldName = "Intake > Due Date", RecordSelectionFilterMatchingOperation = MatchingOperationEnum.GreaterThan } }
            };
            change(w);
            return validator.Validate(w, userId == 0 ? admin.Id : userId, org.Id, db);
        }

        Assert.Equal("", Check(_ => { }));
        // The edited field name must match a full "Form > Field" name exactly.
        Assert.Equal("Custom field not found (execution type is based on Custom Field)", Check(w => w.ExecutionEditedFieldName = "Intake > Due"));
        // Filters are numbered from 1, so the added Description filter is No.2, and GreaterThan is
        // refused on it.
        Assert.Equal("invalid operation selected for Criteria Field Description at filter No.2", Check(w => w.WorkflowFilters.Add(
            new WorkflowFilter { RecordSelectionFilter = RecordSelectionFilterEnum.Criteria, RecordSelectionFilterFieldName = "Description", RecordSelectionFilterMatchingOperation = MatchingOperationEnum.GreaterThan })));
        Assert.Equal("At least one user or group must be selected", Check(w => w.UsersSelected.Clear()));
        // An office of the second organization is refused.
        Assert.Equal("Cannot add offices outside of the currently selected organziation", Check(w => w.OfficesSelected[0].OfficeId = office2.Id));
        Assert.Equal("User does not have access to office: Org office", Check(_ => { }, clerk.Id));
        admin.OrgAdmins.Add(new OrgAdmin { OrganizationId = org.Id });
        db.SaveChangesNoHistory();
        // Making the admin an org admin does not change the clerk's result.
        Assert.Equal("User does not have access to office: Org office", Check(_ => { }, clerk.Id));
        clerk.OrgAdmins.Add(new OrgAdmin { OrganizationId = org.Id });
        db.SaveChangesNoHistory();
        // Once the clerk is an org admin, the clerk's own check passes.
        Assert.Equal("", Check(_ => { }, clerk.Id));
        Assert.Equal("Invalid task template configuration", Check(w => w.TaskTemplateId = null));
    }

    [Fact]
    public void CustomFormFieldHelper_ListsFieldsOfOwnOrSharedActiveFormsAndSelectOptions()
    {
        long orgId;
        using (var db = dbFactory())
        {
            orgId = Seed(db).org.Id;
            // Only Bikes is linked to the organization.
            db.Categories.AddRange(new Category { Name = "Bikes", Organizations = { new CategoryOrganization { Organization_Id = orgId } } }, new Category { Name = "Boats" });
            db.SaveChangesNoHistory();
        }
        var helper = new CustomFormFieldHelper(dbFactory);

        // "IN" matches all four form names, but only Intake and Interview remain: Inventory is
        // inactive and Inquiry is not shared. The fields come back sorted by name.
        var fields = helper.GetCustomFormFields(orgId, WorkflowTypeEnum.Items, "IN").Cast<CustomFormField>().ToList();
        Assert.Equal(new[] { "Intake > Colour", "Intake > Due Date", "Interview > Colour", "Interview > Due Date" }, fields.Select(f => f.Name));
        // Colour maps to Select and Due Date to Date.
        Assert.Equal(new[] { HtmlFieldType.Select, HtmlFieldType.Date }, fields.Take(2).Select(f => f.FieldType));
        // The search matches part of the full name and ignores case.
        Assert.Equal(new[] { "Interview > Due Date" }, helper.GetCustomFormFields(orgId, WorkflowTypeEnum.Items, "interview > du").Select(f => f.Name));

        // An option's text becomes its Name; a date field or an unknown form gives no values.
        Assert.Equal("Red", helper.GetCustomFormFieldValues("Intake > Colour").Single().Name);
        Assert.Empty(helper.GetCustomFormFieldValues("Intake > Due Date"));
        Assert.Empty(helper.GetCustomFormFieldValues("Nowhere > Colour"));

        using var check = dbFactory();
        var category = Fields.GetItemFields().Single(f => f.Name == "Category");
        // The Category field offers only the categories linked to the organization, so Boats is
        // left out.
        Assert.Equal("Bikes", category.GetValues(check, null, orgId, 0).Single().Name);
    }
}
