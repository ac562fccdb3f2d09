/*
 * Entity holding a key with a value and a default value, which can be attached to import queue
 * entries or to an import form field.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Core.Db.Models.ImportStuff
{
    public  class DictionaryItem
    {
        [Key]
        public long Id { get; set; } 
        public string Key { get; set; }

        public string Value { get; set; }
        public string DefaultValue { get; set; }

        /// <summary>
        /// The three foreign keys are nullable and independent, so a row may point at any
        /// combination of owners, including none; two of them target ImportQueue.
        /// </summary>
        public long? StandardFieldsId { get; set; }
        public long? StandardFieldsCustomMapId { get; set; }
        public long? FormFieldId { get; set; }
        
        [ForeignKey("StandardFieldsId")]
        public ImportQueue StandardFields { get; set; }
        
        [ForeignKey("StandardFieldsCustomMapId")]
        public ImportQueue StandardFieldsCustomMap { get; set; }
        
        [ForeignKey("FormFieldId")]
        public ImportFormField FormField { get; set; }
        
    }

}
