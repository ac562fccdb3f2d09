/*
 * Describes one selectable field: a display name, property and Mongo field names, and its HTML
 * input kind; CustomFormField adds the owning form's id and a checkbox-list flag.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Core.Db.Mongo;

namespace Core.Db.Models.WorkflowUtils
{
    public class Field
    {
        public Func<TrackerContext, IMongoFactory, long, long, IEnumerable<NameValueType>> GetValues;

        public string Name { get; set; }
        public string PropertyIdName { get; set; }
        public string MongoFieldName { get; set; }
        public HtmlFieldType FieldType { get; set; }
    }

    public class CustomFormField : Field
    {
        public bool IsCheckboxList { get; set; }
        public long CustomFormId { get; set; }
    }
}
