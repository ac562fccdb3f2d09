/*
 * Named category for custom dropdown entries, with constants for the rows whose ids are 1 and 2.
 */
using System.ComponentModel.DataAnnotations;

namespace Core.Db.Models
{
    public class CustomDropdownCategory
    {
        public const long GeneralCateogryId = 1;
        public const long AllCategoryId = 2;

        [Key]
        public long Id { get; set; }
        [MaxLength(255)]
        public string Name { get; set; }
    }
}
