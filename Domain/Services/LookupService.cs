/*
 * Collects lookup definitions from a relation graph. For every edge leading out of a table, it
 * reads the settings of the referring key column. If they mark the field as a lookup and name
 * lookup attributes, it records the referring table, the field name, the target table and the
 * attribute names. Settings are keyed by field name, and a field name is built from the column
 * name plus the suffix for the table's incoming edge. The suffix map must therefore come from the
 * same graph, walked with the same iterator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Converters;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;

namespace Garrolor.CH.GeosProServicesApi.Domain.Services
{
    public class LookupService : ILookupService
    {
        private readonly IDictionary<string, Dictionary<string, G5Setting>> _settings;
        private readonly IDictionary<GrivisGraphEdge, Dictionary<ColumnSchema, int>> _columnSuffixesByRelation;

        public LookupService(G5TableSettings settings, IDictionary<GrivisGraphEdge, Dictionary<ColumnSchema, int>> columnSuffixesByRelation)
        {
            _settings = G5SettingsConverter.TableSettingsToDictionary(settings);
            _columnSuffixesByRelation = columnSuffixesByRelation;
        }

        public IList<Lookup> GetLookups(GrivisGraphNode grivisHierarchyRoot)
        {
            IList<Lookup> lookups = new List<Lookup>();

            using (GrivisHierarchyIterator grivisHierarchyIterator = new GrivisHierarchyIterator(grivisHierarchyRoot))
            {
                while (grivisHierarchyIterator.HasNext())
                {
                    GrivisGraphNode currentNode = grivisHierarchyIterator.NextNode();

                    TableSchema schema = currentNode.Table;

                    foreach (GrivisGraphEdge incomingEdge in currentNode.IncomingEdges)
                    {
                        // The indexer throws if this edge has no suffix entry. Likewise,
                        // attributeSuffixes[refField] requires the key column to be in this
                        // table's suffix entry.
                        Dictionary<ColumnSchema, int> attributeSuffixes = _columnSuffixesByRelation[incomingEdge];

                        // Outgoing edges are scanned once per incoming edge, so a table reached by
                        // two edges can produce lookups for both suffixed field names.
                        foreach (GrivisGraphEdge outgoingEdge in currentNode.OutgoingEdges)
                        {
                            ColumnSchema refField = outgoingEdge.ForeignKey.KeyColumn;

                            string refFieldName = G5SettingsUtils.GetFieldName(refField.Name, attributeSuffixes[refField]);

                            TableSchema refTable = schema;
                            TableSchema lookupTable = outgoingEdge.Target.Table;

                            // Fields without settings, or whose lookup mode is missing or not a
                            // lookup, are skipped without notice. A lookup field whose attribute
                            // setting yields no names throws instead.
                            if (_settings.ContainsKey(refFieldName))
                            {
                                Dictionary<string, G5Setting> refFieldSettings = _settings[refFieldName];
                                if (refFieldSettings.ContainsKey(G5SettingsConstants.LookupMode) &&
                                    G5SettingsUtils.FieldIsLookup(refFieldSettings[G5SettingsConstants.LookupMode]) &&
                                    refFieldSettings.ContainsKey(G5SettingsConstants.LookupAttribut)
                                )
                                {
                                    List<string> lookupAttributes = G5SettingsUtils
                                        .GetLookupAttributeNames(refFieldSettings[G5SettingsConstants.LookupAttribut]).ToList();

                                    if (!lookupAttributes.Any())
                                    {
                                        throw new InvalidOperationException($"Expected one or more lookup attributes in G5 setting for ref attribute {refTable.TableName}.{refField.Name} but found none.");
                                    }

                                    Lookup lookup = new Lookup
                                    {
                                        RefTable = refTable,
                                        RefFieldName = refFieldName,
                                        LookupTable = lookupTable,
                                        LookupAttributes = lookupAttributes
                                    };

                                    lookups.Add(lookup);
                                }
                            }
                        }
                    }
                }
            }

            return lookups;
        }
    }
}
