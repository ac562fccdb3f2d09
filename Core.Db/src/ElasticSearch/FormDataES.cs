/*
 * Carries one form of one entity as a flat Elasticsearch document: identity and scope fields
 * first, then twenty numbered slots for each of nine value kinds. The class has no behavior of its
 * own. The code that fills it picks each field's slot, so one fixed shape serves forms with
 * different fields. A slot that a form does not use keeps its default, which is null for every
 * kind except the Bool slots, where it is false.
 */
namespace Core.Db.ElasticSearch
{
    /// <summary>
    /// One custom form of an entity as indexed in Elasticsearch. Each form field is kept in a
    /// numbered slot of its kind (String1, Double1, ...), chosen by the form's FormEsMap rows and set
    /// by name; a slot number past the ones declared here is not indexed.
    /// </summary>
    public class FormDataES
    {
        /// <summary>
        /// String key of the document; nothing in this class derives it from EntityId or FormId.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Non-nullable, so a document built without setting it reads as inactive.
        /// </summary>
        public bool Active { get; set; }
        /// <summary>
        /// EntityId and FormId together say which entity's form this document holds.
        /// </summary>
        public long EntityId { get; set; }
        public long FormId { get; set; }
        /// <summary>
        /// The form's name is held as text next to FormId in the same document.
        /// </summary>
        public string FormName { get; set; }
        /// <summary>
        /// The organization, office and visibility ids are non-nullable longs, so one left unset is
        /// stored as 0 rather than null.
        /// </summary>
        public long OrganizationId { get; set; }
        public long OfficeId { get; set; }
        public long VisibilityId { get; set; }

        /// <summary>
        /// Text slots; null marks a slot the form does not use, so an empty string is still a
        /// stored value.
        /// </summary>
        public string String1 { get; set; }
        public string String2 { get; set; }
        public string String3 { get; set; }
        public string String4 { get; set; }
        public string String5 { get; set; }
        public string String6 { get; set; }
        public string String7 { get; set; }
        public string String8 { get; set; }
        public string String9 { get; set; }
        public string String10 { get; set; }
        public string String11 { get; set; }
        public string String12 { get; set; }
        public string String13 { get; set; }
        public string String14 { get; set; }
        public string String15 { get; set; }
        public string String16 { get; set; }
        public string String17 { get; set; }
        public string String18 { get; set; }
        public string String19 { get; set; }
        public string String20 { get; set; }

        /// <summary>
        /// Number slots as double?; null marks an unused slot, while 0 is a real value. A long
        /// above 2^53 stored here loses its low digits.
        /// </summary>
        public double? Double1 { get; set; }
        public double? Double2 { get; set; }
        public double? Double3 { get; set; }
        public double? Double4 { get; set; }
        public double? Double5 { get; set; }
        public double? Double6 { get; set; }
        public double? Double7 { get; set; }
        public double? Double8 { get; set; }
        public double? Double9 { get; set; }
        public double? Double10 { get; set; }
        public double? Double11 { get; set; }
        public double? Double12 { get; set; }
        public double? Double13 { get; set; }
        public double? Double14 { get; set; }
        public double? Double15 { get; set; }
        public double? Double16 { get; set; }
        public double? Double17 { get; set; }
        public double? Double18 { get; set; }
        public double? Double19 { get; set; }
        /// <summary>
        /// Double20 ends the number family; in every family the slot numbers run from 1 to 20 with
        /// no gaps.
        /// </summary>
        public double? Double20 { get; set; }

        /// <summary>
        /// Date slots. A DateTime carries no offset, only its Kind, so the UTC instant a value
        /// stands for depends on the Kind it was set with.
        /// </summary>
        public DateTime? Date1 { get; set; }
        public DateTime? Date2 { get; set; }
        public DateTime? Date3 { get; set; }
        public DateTime? Date4 { get; set; }
        public DateTime? Date5 { get; set; }
        public DateTime? Date6 { get; set; }
        public DateTime? Date7 { get; set; }
        public DateTime? Date8 { get; set; }
        public DateTime? Date9 { get; set; }
        public DateTime? Date10 { get; set; }
        public DateTime? Date11 { get; set; }
        public DateTime? Date12 { get; set; }
        public DateTime? Date13 { get; set; }
        public DateTime? Date14 { get; set; }
        public DateTime? Date15 { get; set; }
        public DateTime? Date16 { get; set; }
        public DateTime? Date17 { get; set; }
        public DateTime? Date18 { get; set; }
        public DateTime? Date19 { get; set; }
        public DateTime? Date20 { get; set; }

        /// <summary>
        /// Unlike every other family, these are non-nullable: an unused slot and a false answer
        /// both read false. A search for BoolN equal to false therefore also matches forms that do
        /// not use slot N.
        /// </summary>
        public bool Bool1 { get; set; }
        public bool Bool2 { get; set; }
        public bool Bool3 { get; set; }
        public bool Bool4 { get; set; }
        public bool Bool5 { get; set; }
        public bool Bool6 { get; set; }
        public bool Bool7 { get; set; }
        public bool Bool8 { get; set; }
        public bool Bool9 { get; set; }
        public bool Bool10 { get; set; }
        public bool Bool11 { get; set; }
        public bool Bool12 { get; set; }
        public bool Bool13 { get; set; }
        public bool Bool14 { get; set; }
        public bool Bool15 { get; set; }
        public bool Bool16 { get; set; }
        public bool Bool17 { get; set; }
        public bool Bool18 { get; set; }
        public bool Bool19 { get; set; }
        public bool Bool20 { get; set; }

        /// <summary>
        /// Each select list slot holds one string, so a single value per field.
        /// </summary>
        public string SelectList1 { get; set; }
        public string SelectList2 { get; set; }
        public string SelectList3 { get; set; }
        public string SelectList4 { get; set; }
        public string SelectList5 { get; set; }
        public string SelectList6 { get; set; }
        public string SelectList7 { get; set; }
        public string SelectList8 { get; set; }
        public string SelectList9 { get; set; }
        public string SelectList10 { get; set; }
        public string SelectList11 { get; set; }
        public string SelectList12 { get; set; }
        public string SelectList13 { get; set; }
        public string SelectList14 { get; set; }
        public string SelectList15 { get; set; }
        public string SelectList16 { get; set; }
        public string SelectList17 { get; set; }
        public string SelectList18 { get; set; }
        public string SelectList19 { get; set; }
        public string SelectList20 { get; set; }

        /// <summary>
        /// A family of its own, apart from SelectList, so for example SelectList3 and
        /// RadioButtonList3 can both be filled in one document.
        /// </summary>
        public string RadioButtonList1 { get; set; }
        public string RadioButtonList2 { get; set; }
        public string RadioButtonList3 { get; set; }
        public string RadioButtonList4 { get; set; }
        public string RadioButtonList5 { get; set; }
        public string RadioButtonList6 { get; set; }
        public string RadioButtonList7 { get; set; }
        public string RadioButtonList8 { get; set; }
        public string RadioButtonList9 { get; set; }
        public string RadioButtonList10 { get; set; }
        public string RadioButtonList11 { get; set; }
        public string RadioButtonList12 { get; set; }
        public string RadioButtonList13 { get; set; }
        public string RadioButtonList14 { get; set; }
        public string RadioButtonList15 { get; set; }
        public string RadioButtonList16 { get; set; }
        public string RadioButtonList17 { get; set; }
        public string RadioButtonList18 { get; set; }
        public string RadioButtonList19 { get; set; }
        public string RadioButtonList20 { get; set; }

        /// <summary>
        /// Each slot is a list, so one field can hold several CheckBoxListItem entries. A null slot
        /// is unused, while an empty list is a set field with no entries.
        /// </summary>
        public List<CheckBoxListItem> CheckBoxList1 { get; set; }
        public List<CheckBoxListItem> CheckBoxList2 { get; set; }
        public List<CheckBoxListItem> CheckBoxList3 { get; set; }
        public List<CheckBoxListItem> CheckBoxList4 { get; set; }
        public List<CheckBoxListItem> CheckBoxList5 { get; set; }
        public List<CheckBoxListItem> CheckBoxList6 { get; set; }
        public List<CheckBoxListItem> CheckBoxList7 { get; set; }
        public List<CheckBoxListItem> CheckBoxList8 { get; set; }
        public List<CheckBoxListItem> CheckBoxList9 { get; set; }
        public List<CheckBoxListItem> CheckBoxList10 { get; set; }
        public List<CheckBoxListItem> CheckBoxList11 { get; set; }
        public List<CheckBoxListItem> CheckBoxList12 { get; set; }
        public List<CheckBoxListItem> CheckBoxList13 { get; set; }
        public List<CheckBoxListItem> CheckBoxList14 { get; set; }
        public List<CheckBoxListItem> CheckBoxList15 { get; set; }
        public List<CheckBoxListItem> CheckBoxList16 { get; set; }
        public List<CheckBoxListItem> CheckBoxList17 { get; set; }
        public List<CheckBoxListItem> CheckBoxList18 { get; set; }
        public List<CheckBoxListItem> CheckBoxList19 { get; set; }
        public List<CheckBoxListItem> CheckBoxList20 { get; set; }

        /// <summary>
        /// Object slots are long?: unlike the Double slots, they keep every long exactly, and null
        /// marks an unused slot.
        /// </summary>
        public long? Object1 { get; set; }
        public long? Object2 { get; set; }
        public long? Object3 { get; set; }
        public long? Object4 { get; set; }
        public long? Object5 { get; set; }
        public long? Object6 { get; set; }
        public long? Object7 { get; set; }
        public long? Object8 { get; set; }
        public long? Object9 { get; set; }
        public long? Object10 { get; set; }
        public long? Object11 { get; set; }
        public long? Object12 { get; set; }
        public long? Object13 { get; set; }
        public long? Object14 { get; set; }
        public long? Object15 { get; set; }
        public long? Object16 { get; set; }
        public long? Object17 { get; set; }
        public long? Object18 { get; set; }
        public long? Object19 { get; set; }
        public long? Object20 { get; set; }

        /// <summary>
        /// Several strings per slot; null when unused, and an empty list when the field is set with
        /// nothing in it.
        /// </summary>
        public List<string> StringList1 { get; set; }
        public List<string> StringList2 { get; set; }
        public List<string> StringList3 { get; set; }
        public List<string> StringList4 { get; set; }
        public List<string> StringList5 { get; set; }
        public List<string> StringList6 { get; set; }
        public List<string> StringList7 { get; set; }
        public List<string> StringList8 { get; set; }
        public List<string> StringList9 { get; set; }
        public List<string> StringList10 { get; set; }
        public List<string> StringList11 { get; set; }
        public List<string> StringList12 { get; set; }
        public List<string> StringList13 { get; set; }
        public List<string> StringList14 { get; set; }
        public List<string> StringList15 { get; set; }
        public List<string> StringList16 { get; set; }
        public List<string> StringList17 { get; set; }
        public List<string> StringList18 { get; set; }
        public List<string> StringList19 { get; set; }
        /// <summary>
        /// Each of the nine families ends at slot 20, so a document has 180 slots in all.
        /// </summary>
        public List<string> StringList20 { get; set; }
    }
}
