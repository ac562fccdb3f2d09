/*
 * Link row that assigns a form to a category within an organization, plus a view subclass that is
 * not stored and adds a display Order.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models
{
    public class CategoryForm
    {
        public long Id { get; set; }
        public long CategoryId { get; set; }
        public long FormId { get; set; }
        public long OrganizationId { get; set; }

        [ForeignKey("CategoryId")]
        public Category Category { get; set; }

        [ForeignKey("FormId")]
        public Form Form { get; set; }

        [ForeignKey("OrganizationId")]
        public Organization Organization { get; set; }
    }

    /// <summary>
    /// NotMapped keeps this subclass out of the database model, so it is never stored.
    /// </summary>
    [NotMapped]
    public class CategoryFormView : CategoryForm
    {
        public CategoryFormView()
        {
        }

        /// <summary>
        /// Copies every field of categoryForm, with the navigations copied by reference, and
        /// attaches the given order. For example, a form with Id 7 passed with order 2 gives a view
        /// with Id 7 and Order 2. A null categoryForm throws on the first read.
        /// </summary>
        public CategoryFormView(CategoryForm categoryForm, int order)
        {
            Id = categoryForm.Id;
            CategoryId = categoryForm.CategoryId;
            FormId = categoryForm.FormId;
            OrganizationId = categoryForm.OrganizationId;
            Category = categoryForm.Category;
            Form = categoryForm.Form;
            Organization = categoryForm.Organization;
            Order = order;
        }

        public int Order { get; set; }
    }
}
