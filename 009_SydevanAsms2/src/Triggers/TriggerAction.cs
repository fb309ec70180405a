/*
 * Turns an action profile into edits on stored entities. GetQueryable maps an entity-type string
 * to a query: lookup items of one table, a set chosen by the property set's kind when the string
 * carries a positive type id, or a set or projection chosen from the parsed type otherwise.
 * Execute loads the profile, narrows that query with the profile's filter, applies the property
 * mappings to each entity, saves it and collects its key.
 */
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.Optimizer;
using Sydevan.Asms2.Production;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Sydevan.Asms2.Triggers
{
    public class TriggerAction
    {
        public static IQueryable GetQueryable(string type)
        {
            IQueryable query = null;

            // Lookup items share one entity type, so the id parsed from the string selects the
            // lookup table.
            if (type.StartsWith(typeof(LookupTableItem).FullName))
            {
                var lookupTableId = Metadata.ParseDataTypeId(type);
                query = Asms2DbContext.GetThreadContext().Set<LookupTableItem>().Where(x => x.LookupTableId == lookupTableId).Rewrite();
            }
            else
            {
                var typeId = Metadata.ParseDataTypeId(type);
                if (typeId > 0)
                {
                    var propertySet = Asms2DbContext.GetThreadContext().Find<PropertySetTable>(typeId);
                    if (propertySet.Type == PropertySetType.Item)
                    {
                        // Item property sets have their own set, named after the property set, so
                        // no type filter is added.
                        query = Asms2DbContext.GetThreadContext().Set(propertySet.Name);
                    }
                    else if (propertySet.Type == PropertySetType.Product)
                    {
                        query = Asms2DbContext.GetThreadContext().Set<Product>().Where(x => x.TypeId == typeId).Rewrite();
                    }
                    else if (propertySet.Type == PropertySetType.Location)
                    {
                        query = Asms2DbContext.GetThreadContext().Set<Location>().Where(x => x.TypeId == typeId).Rewrite();
                    }
                    else if (DataTypes.Accepts(typeof(ProductionOrder), propertySet.GetEntityType()))
                    {
                        query = Asms2DbContext.GetThreadContext().SetIncludeAll(propertySet.GetEntityType());
                    }
                    else if (DataTypes.Accepts(typeof(SalesOrder), propertySet.GetEntityType()))
                    {
                        query = Asms2DbContext.GetThreadContext().SetIncludeAll(propertySet.GetEntityType());
                    }
                    else if (DataTypes.Accepts(typeof(Component), propertySet.GetEntityType()))
                    {
                        // Components are narrowed with a dynamic string filter on the component
                        // type column.
                        query = Asms2DbContext.GetThreadContext().SetIncludeAll(propertySet.GetEntityType()).Where("IdComponentType=" + typeId);

                    }
                    else
                    {
                        // A positive id whose property set matches none of the kinds above is
                        // rejected.
                        throw new InvalidOperationException("Invalid export entity type: " + type);
                    }
                }
                else
                {
                    //fix if typeId = 0
                    var candidateExportMapping = Metadata.ParseDataType(type);
                    if (DataTypes.Accepts(typeof(ProductionOrderComponent), candidateExportMapping))
                    {
                        query = Asms2DbContext.GetThreadContext().Set<ComponentXProductionOrder>().CreateProjection<ProductionOrderComponent>();
                    }
                    else if (DataTypes.Accepts(typeof(DefaultSheetsView), candidateExportMapping))
                    {
                        query = Asms2DbContext.GetThreadContext().Set<Product>().CreateProjection<DefaultSheetsView>();
                    }
                    else if (DataTypes.Accepts(typeof(SheetsView), candidateExportMapping))
                    {
                        // Unlike DefaultSheetsView, SheetsView gets the plain Product set with no
                        // projection.
                        query = Asms2DbContext.GetThreadContext().Set<Product>();
                    }
                    else
                    {
                        query = Asms2DbContext.GetThreadContext().SetIncludeAll(candidateExportMapping);
                    }
                }
            }
            return query;
        }

        public static HashSet<string> Execute(int actionId, object parameter)
        {
            var impactedEntityKeys = new HashSet<string>();

            // Single throws unless exactly one profile has this id and type "A".
            var importexport = Asms2DbContext.GetThreadContext().Set<ImportExportProfile>().Where(x => x.Id == actionId && x.Type == "A").Single();
            var query = GetQueryable(importexport.EntityType);

            // Every occurrence of the text "Parameter" in the filter is replaced, so
            // "Id=Parameter" with 42 gives "Id=42". The parameter must not be null here, because
            // ToString is called on it.
            query = query.Where(importexport.Filter.Replace("Parameter", parameter.ToString()));

            var mappings = importexport.GetPropertyMappings(query.ElementType);

            try
            {
                foreach (BusinessEntity entity in query.ToEditList())
                {
                    // The entity is both source and target, so mapping expressions read its
                    // current values and write back into it.
                    mappings.ForEach(x => x.Apply(entity, entity));

                    // Each entity is saved on its own as the loop goes, so an exception stops the
                    // loop after earlier saves have run.
                    entity.Save();
                    // The HashSet keeps each key once, even if an entity is reached twice.
                    impactedEntityKeys.Add(entity.GetEntityKey());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return impactedEntityKeys;
        }
    }
}
