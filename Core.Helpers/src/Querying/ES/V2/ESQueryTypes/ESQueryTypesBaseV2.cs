/*
 * Provides the building blocks that query-type subclasses use to append NEST clauses to one
 * ElasticQueryContainer, sorted into its andQuery, orQuery, notQuery and notOrQuery lists.
 * SetQueryContainer has to be called before any method that writes to the container, because that
 * field starts out null. Form conditions take a separate path. StartNewNestedFormQuery gives two
 * fresh lists, the AddNested* methods fill them, and a Finish* method wraps them and appends the
 * result to the container. The Finish* methods do not reset the lists, so each new form group
 * needs another StartNewNestedFormQuery first.
 */
using Core.Db.ElasticSearch;
using Core.Helpers.GeneralViewModels;
using Nest;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Helpers.Querying.ES.V2.ESQueryTypes
{
    public abstract class ESQueryTypesBaseV2
    {
        /// <summary>
        /// Field names and nested paths that subclasses use when they build clauses; TagsPath is
        /// also the substring IsTagField looks for.
        /// </summary>
        protected const string LocationIdString = "LocationId";
        protected const string FormDataString = "FormData";
        protected const string TagsPath = "Tags";
        protected const string TagSearchString = "Tags.tagModelId";
        protected const string CaseOfficerSearchString = "CaseOfficerIds";
        protected const string CaseOfficerGroupSearchString = "CaseOfficerGroupIds";
        private ElasticQueryContainer _queryContainer;
        /// <summary>
        /// Positive and negative clauses for the current nested form group; they start empty, so
        /// AddNested* calls work even before StartNewNestedFormQuery runs.
        /// </summary>
        private List<QueryContainer> _nestedFormsQueries = new List<QueryContainer>();
        private List<QueryContainer> _nestedFormNotQueries = new List<QueryContainer>();
        protected const string PeopleIds = "PeopleIds";

        protected void SetQueryContainer(ElasticQueryContainer queryContainer)
        {
            _queryContainer = queryContainer;
        }

        /// <summary>
        /// Swaps in lists owned by the caller, so later AddNested* and Finish* calls read and write
        /// those same list objects.
        /// </summary>
        protected void SetFormQueries(List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries)
        {
            _nestedFormsQueries = nestedFormsQueries;
            _nestedFormNotQueries = nestedFormNotQueries;
        }
        protected bool IsBelongsToField(StaticField field)
        {
            // This is an exact, case-insensitive match, so "peopleids" counts but "PeopleIdsOld"
            // does not; a blank name returns false.
            return !string.IsNullOrWhiteSpace(field.FieldName) && field.FieldName.ToLower() == PeopleIds.ToLower();
        }
        protected bool IsTagField(StaticField searchField)
        {
            // This is a case-sensitive substring test, so any name containing "Tags", such as
            // "Tags.tagModelId", matches; a null name returns false.
            return searchField.FieldName != null && searchField.FieldName.Contains(TagsPath);
        }

        protected bool IsCaseOfficersField(StaticField searchField)
        {
            return searchField.FieldName != null && searchField.FieldName.Contains("CaseOfficers");
        }

        protected bool IsReviewDateNotesField(StaticField searchField)
        {
            return searchField.FieldName != null && searchField.FieldName.Contains("ReviewDateNotes");
        }

        protected void AddTermsQuery(string fieldName, IEnumerable<object> value)
        {
            // A TermsQuery matches when the field holds any one of the given values.
            _queryContainer.andQuery.Add(new TermsQuery { Field = fieldName, Terms = value });
        }

        protected void AddTermQuery(string fieldName, object value)
        {
            _queryContainer.andQuery.Add(new TermQuery { Field = fieldName, Value = value });
        }

        protected void AddOrTermsQuery(string fieldName, IEnumerable<object> value)
        {
            _queryContainer.orQuery.Add(new TermsQuery { Field = fieldName, Terms = value });
        }

        /// <summary>
        /// Unlike a TermsQuery, this makes one term clause per value with a threshold you choose:
        /// values [1,2,3] with minimumShouldMatch 2 match documents that hold at least two of them.
        /// </summary>
        protected void AddAndTermsQuerySpecial(string fieldName, IEnumerable<object> values, int minimumShouldMatch)
        {
            var termQueries = new List<QueryContainer>();
            foreach (var value in values.Select(x => new TermQuery() { Field = fieldName, Value = x }))
            {
                termQueries.Add(value);
            }
            _queryContainer.andQuery.Add(new BoolQuery()
            {
                Should = termQueries,
                MinimumShouldMatch = minimumShouldMatch
            });
        }

        protected void AddOrTermsQuerySpecial(string fieldName, IEnumerable<object> values, int minimumShouldMatch)
        {
            var termQueries = new List<QueryContainer>();
            foreach (var value in values.Select(x => new TermQuery() { Field = fieldName, Value = x }))
            {
                termQueries.Add(value);
            }
            _queryContainer.orQuery.Add(new BoolQuery()
            {
                Should = termQueries,
                MinimumShouldMatch = minimumShouldMatch
            });
        }
        /// <summary>
        /// Requires every value, because MinimumShouldMatch is the value count, so [5,9] needs both
        /// terms. The sequence is enumerated twice: once to build the clauses and once by Count().
        /// </summary>
        protected void AddOrTermsQuerySpecial(string fieldName, IEnumerable<object> value)
        {
            var termQueries = new List<QueryContainer>();
            foreach (var x in value.Select(x => new TermQuery() { Field = fieldName, Value = x }))
            {
                termQueries.Add(x);
            }
            _queryContainer.orQuery.Add(new BoolQuery()
            {
                Should = termQueries,
                MinimumShouldMatch = value.Count()
            });
        }
        /// <summary>
        /// Merges the terms of both fields into one should list and requires all of them; two
        /// values on the first field plus one on the second give three clauses with
        /// MinimumShouldMatch 3.
        /// </summary>
        protected void AddOrTermsQuerySpecial2Fields(string fieldName1, IEnumerable<object> values1, string fieldName2, IEnumerable<object> values2)
        {
            var termQueries = new List<QueryContainer>();
            foreach (var x in values1.Select(x => new TermQuery() { Field = fieldName1, Value = x }))
            {
                termQueries.Add(x);
            }
            foreach (var x in values2.Select(x => new TermQuery() { Field = fieldName2, Value = x }))
            {
                termQueries.Add(x);
            }
            _queryContainer.orQuery.Add(new BoolQuery()
            {
                Should = termQueries,
                MinimumShouldMatch = termQueries.Count
            });
        }
        protected void AddOrTermQuery(string fieldName, object value)
        {
            _queryContainer.orQuery.Add(new TermQuery { Field = fieldName, Value = value });
        }     

        /// <summary>
        /// Adds to notQuery one clause that matches only documents holding every value, since
        /// MinimumShouldMatch equals the value count.
        /// </summary>
        protected void AddNotTermsQuerySpecial(string fieldName, IEnumerable<object> value)
        {
            var termQueries = new List<QueryContainer>();
            foreach (var x in value.Select(x => new TermQuery() { Field = fieldName, Value = x }))
            {
                termQueries.Add(x);
            }
            _queryContainer.notQuery.Add(new BoolQuery() { Should = termQueries, MinimumShouldMatch = value.Count() });
        }

        protected void AddNotTermQuery(string fieldName, object value)
        {
            _queryContainer.notQuery.Add(new TermQuery { Field = fieldName, Value = value });
        } 
        protected void AddNotTermsQuery(string fieldName, IEnumerable<object> value)
        {
            _queryContainer.notQuery.Add(new TermsQuery { Field = fieldName, Terms = value });
        }       
        protected void AddNotOrTermQuery(string fieldName, object value)
        {
            _queryContainer.notOrQuery.Add(new TermQuery { Field = fieldName, Value = value });
        }

        /// <summary>
        /// MinimumShouldMatch 1 makes this an any-of clause, so [4,8] matches documents that have
        /// either term.
        /// </summary>
        protected void AddNotOrTermsQuery(string fieldName, IEnumerable<object> value)
        {
            var termQueries = new List<QueryContainer>();
            foreach (var x in value.Select(x => new TermQuery() { Field = fieldName, Value = x }))
            {
                termQueries.Add(x);
            }
            _queryContainer.notOrQuery.Add(new BoolQuery() { Should = termQueries, MinimumShouldMatch = 1 });
        }      

        /// <summary>
        /// Unlike AddNotOrTermsQuery, this requires every clause from both fields, because
        /// MinimumShouldMatch is their combined count.
        /// </summary>
        protected void AddNotOrTermsQuery2Fields(string fieldName, IEnumerable<object> value, string fieldName2, IEnumerable<object> value2)
        {
            var termQueries = new List<QueryContainer>();
            foreach (var x in value.Select(x => new TermQuery() { Field = fieldName, Value = x }))
            {
                termQueries.Add(x);
            }
            foreach (var x in value2.Select(x => new TermQuery() { Field = fieldName2, Value = x }))
            {
                termQueries.Add(x);
            }
            _queryContainer.notOrQuery.Add(new BoolQuery() { Should = termQueries, MinimumShouldMatch = termQueries.Count });
        }

        /// <summary>
        /// Collects into the positive list of the current form group; nothing reaches the container
        /// until a Finish* call runs.
        /// </summary>
        protected void AddNestedFormAndQuery(QueryBase query)
        {
            _nestedFormsQueries.Add(query);
        }
        protected void AddNestedFormNAndQuery(QueryBase query)
        {
            _nestedFormNotQueries.Add(query);
        }

        protected void StartNewNestedFormQuery()
        {
            _nestedFormsQueries = new List<QueryContainer>();
            _nestedFormNotQueries = new List<QueryContainer>();
        }

        /// <summary>
        /// Both lists go into one nested bool under path, so the Must and MustNot conditions apply
        /// to the same nested object at that path, not across different objects of one document.
        /// </summary>
        protected void FinishNestedFormQuery(string path = FormDataString)
        {
            _queryContainer.andQuery.Add(new NestedQuery()
            {
                Query = new BoolQuery()
                {
                    Must = _nestedFormsQueries,
                    MustNot = _nestedFormNotQueries
                },
                Path = path
            });
        }

        /// <summary>
        /// Unlike FinishNestedFormQuery, this adds no NestedQuery wrapper or path and ignores the
        /// not list; every collected clause must match, since MinimumShouldMatch equals their
        /// count.
        /// </summary>
        protected void FinishNestedOrFormQuery()
        {
            _queryContainer.orQuery.Add(new BoolQuery()
            {
                MinimumShouldMatch = _nestedFormsQueries.Count,
                Should = _nestedFormsQueries
            });
        }

        /// <summary>
        /// Uses only the not list and requires all of its clauses within one nested object at path;
        /// the positive list is left as it is.
        /// </summary>
        protected void FinishNestedFormNotQuery(string path)
        {
            _queryContainer.notQuery.Add(new NestedQuery()
            {
                Query = new BoolQuery()
                {
                    Must = _nestedFormNotQueries
                },
                Path = path
            });
        }

        /// <summary>
        /// Requires every collected not clause, because MinimumShouldMatch is their count, and adds
        /// the result to notOrQuery.
        /// </summary>
        protected void FinishNestedFormNotOrQuery(string path)
        {
            _queryContainer.notOrQuery.Add(new NestedQuery()
            {
                Query = new BoolQuery()
                {
                    Should = _nestedFormNotQueries,
                    MinimumShouldMatch = _nestedFormNotQueries.Count
                },
                Path = path
            });
        }

        /// <summary>
        /// Puts a NestedQuery of its own at path into the positive list, so once the group is
        /// finished it sits inside the outer nested query as a deeper nested level.
        /// </summary>
        protected void AddNestedAndTermQuery2(string fieldName, object value, string path)
        {
            _nestedFormsQueries.Add(new NestedQuery()
            {
                Path = path,
                Query = new BoolQuery()
                {
                    Must = new List<QueryContainer>()
                    {
                        new TermQuery
                        {
                            Field = fieldName,
                            Value = value
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Appends to the same not list as AddNestedNotAndTermQuery; the Finish* call that runs
        /// later decides how that list is combined.
        /// </summary>
        protected void AddNestedNotOrTermQuery(string fieldName, object value)
        {
            _nestedFormNotQueries.Add(new TermQuery { Field = fieldName, Value = value });
        }

        protected void AddNestedNotAndTermQuery(string fieldName, object value)
        {
            _nestedFormNotQueries.Add(new TermQuery { Field = fieldName, Value = value });
        }

        protected void AddNestedAndTermQuery(string fieldName, object value)
        {
            _nestedFormsQueries.Add(new TermQuery { Field = fieldName, Value = value });
        }

        protected void AddNestedAndTermsQuery(string fieldName, IEnumerable<object> value)
        {
            _nestedFormsQueries.Add(new TermsQuery { Field = fieldName, Terms = value });
        }        
    }
}
