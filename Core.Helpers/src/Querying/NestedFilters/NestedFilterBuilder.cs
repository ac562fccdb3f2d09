/*
 * Turns saved searches referenced from a search into configured INestedFilter instances.
 * GetNestedFilter picks an implementation from the saved search's Model string, its history flag
 * and the Elasticsearch setting. CreateBase and CreateChildren load the saved searches with their
 * child links from a context opened per call, and hand each filter the client date, time zone and
 * offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Db;
using Core.Db.ElasticSearch;
using Core.Db.Models;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Querying.NestedFilters {
    public class NestedFilterBuilder : INestedFilterBuilder {
        /// <summary>
        /// This is a factory rather than a context, so each Create method opens its own context and
        /// disposes it when done.
        /// </summary>
        private readonly Func<TrackerContext> _dbFactory;
        private readonly IDependencyInjectionFactory _dependencyInjectionFactory;
        private readonly IElasticSearchConfig _elasticSearchConfig;

        public NestedFilterBuilder(Func<TrackerContext> dbFactory, IElasticSearchConfig elasticSearchConfig, IDependencyInjectionFactory dependencyInjectionFactory) {
            _dbFactory = dbFactory;
            _dependencyInjectionFactory = dependencyInjectionFactory;
            _elasticSearchConfig = elasticSearchConfig;
        }

        /// <summary>
        /// For items and cases, a history search always takes the Mongo history filter, even when
        /// Elasticsearch is enabled. Otherwise the flag chooses between the Elasticsearch and Mongo
        /// filters. The other known models each have a single filter, and an unknown model throws
        /// InvalidOperationException.
        /// </summary>
        private INestedFilter GetNestedFilter(SavedSearch savedSearch) {
            INestedFilter nestedFilter;
            switch (savedSearch.Model) {
                case "items":
                    if (savedSearch.IsHistorySearch) {
                        nestedFilter = _dependencyInjectionFactory.GetService<ItemHistoryMongoNestedFilter>();
                    } else if (_elasticSearchConfig.UseElasticSearch )
                        nestedFilter = _dependencyInjectionFactory.GetService<ItemEsNestedFIlter>();
                    else
                        nestedFilter = _dependencyInjectionFactory.GetService<ItemMongoNestedFilter>();
                    break;
                case "cases":
                    if (savedSearch.IsHistorySearch) {
                        nestedFilter = _dependencyInjectionFactory.GetService<CaseHistoryMongoNestedFilter>();
                    } else if (_elasticSearchConfig.UseElasticSearch)
                        nestedFilter = _dependencyInjectionFactory.GetService<CaseEsNestedFilter>();
                    else
                        nestedFilter = _dependencyInjectionFactory.GetService<CaseMongoNestedFilter>();
                    break;
                case "disposals":
                    nestedFilter = _dependencyInjectionFactory.GetService<DisposalNestedFilter>();
                    break;
                case "checkins":
                    nestedFilter = _dependencyInjectionFactory.GetService<CheckInNestedFilter>();
                    break;
                case "checkouts":
                    nestedFilter = _dependencyInjectionFactory.GetService<CheckOutNestedFilter>();
                    break;
                case "moves":
                    nestedFilter = _dependencyInjectionFactory.GetService<MoveNestedFilter>();
                    break;
                case "transfers":
                    nestedFilter = _dependencyInjectionFactory.GetService<TransferNestedFilter>();
                    break;
                default:
                    throw new InvalidOperationException("Nested filter for model " + savedSearch.Model + " not found");
            }

            return nestedFilter;
        }


        public List<INestedFilter> CreateBase(SearchViewModel model) {
            var nestedFilters = new List<INestedFilter>();
            // A null SavedSearchEntities list gives an empty result.
            if (model.SavedSearchEntities != null) {
                using (var db = _dbFactory()) {
                    // Here Model holds the saved search's id, and entries with id 0 are skipped.
                    foreach (var searchObj in model.SavedSearchEntities.Where(i => i.Model != 0)) {
                        // Loading Children and each child's Child in the same query lets a filter
                        // later reach nested saved searches through this entity.
                        var savedSearch = db.SavedSearches.Include(x => x.Children).ThenInclude(x => x.Child)
                            .FirstOrDefault(x => x.Id == searchObj.Model);
                        var nestedFilter = GetNestedFilter(savedSearch);

                        nestedFilter.Configure(savedSearch, model.ClientDate, model.ClientTz,
                            model.TimezoneOffset);
                        nestedFilters.Add(nestedFilter);
                    }
                }
            }

            return nestedFilters;
        }

        /// <summary>
        /// Builds filters for a saved search's child searches. Each child is reloaded with its own
        /// children, so deeper levels can be resolved the same way.
        /// </summary>
        public List<INestedFilter> CreateChildren(SavedSearch savedSearch, string clientDate, string clientTz,
            long timeZoneOffset) {
            var nestedFilters = new List<INestedFilter>();

            // A null Children collection gives an empty list, which ends the nesting.
            if (savedSearch.Children != null) {
                using (var db = _dbFactory()) {
                    foreach (var child in savedSearch.Children) {
                        var reloadedChild = db.SavedSearches.Include(x => x.Children).ThenInclude(x => x.Child).FirstOrDefault(x => x.Id == child.Child.Id);
                        // The filter type comes from the child already attached to the link, but
                        // Configure receives the reloaded copy with its children included.
                        var nestedFilter = GetNestedFilter(child.Child);

                        if(nestedFilter != null) {
                            nestedFilter.Configure(reloadedChild, clientDate, clientTz, timeZoneOffset);
                            nestedFilters.Add(nestedFilter);
                        }
                    }
                }
            }

            return nestedFilters;
        }
    }
}
