/*
 * Builds one query for a report row and turns its rows into the report. GetReport starts from the
 * base table and selects its columns. For each join from the report sources, it selects the joined
 * table's columns under an alias and applies the join. It then applies the sources' where clauses
 * and limits the base table to the requested primary key value. AddSelects names every selected
 * column after the table alias and reads point columns as WKT text. The converter for the report
 * alias then receives the rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garrolor.CH.GeosProServicesApi.Domain.Constants;
using Garrolor.CH.GeosProServicesApi.Domain.Converters.Factories;
using Garrolor.CH.GeosProServicesApi.Domain.Dto;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;
using Garrolor.CH.GeosProServicesApi.Domain.ReportSources;
using Garrolor.CH.GeosProServicesApi.Domain.Utils;
using Garrolor.CH.GeosProServicesApi.Domain.Utils.Factories;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.Utils.Sql.SqlKata;
using log4net;

namespace Garrolor.CH.GeosProServicesApi.Providers.Report
{
    public sealed class ReportDataProvider : IReportDataProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        private readonly IQueryFactory _queryFactory;
        private readonly DatabaseType _databaseType;
        private readonly IReportConverterFactory _reportConverterFactory;
        private readonly GeosProConstants _geosProConstants;
        private readonly ITableNameUtils _tableNameUtils;

        /// <summary>
        /// The constants and the table name utilities are both built from the database type passed
        /// in. That way the ID column, the geometry postfix and the column alias rules follow the
        /// same database type that is later handed to the converter.
        /// </summary>
        public ReportDataProvider(IQueryFactory queryFactory, DatabaseType databaseType, IReportConverterFactory reportConverterFactory)
        {
            _queryFactory = queryFactory;
            _databaseType = databaseType;
            _reportConverterFactory = reportConverterFactory;
            _geosProConstants = new GeosProConstants(databaseType);
            _tableNameUtils = new TableNameUtilsFactory().CreateTableNameUtils(databaseType);
        }

        /// <summary>
        /// Gets the rows of the report's base table record joined with the report's tables and converts them to the report.
        /// Each column is selected as {table alias without prefixes}{column}, the names the report converters read.
        /// </summary>
        public IReport GetReport(
            string reportAlias,
            IReportSources sources,
            IDictionary<string, TableSchema> schemas,
            G5TableSettings reportSettings,
            string primaryKeyName,
            string primaryKeyValue)
        {
            Log.Debug($"get report '{reportAlias}' data from table '{sources.BaseTable}' for {primaryKeyName} '{primaryKeyValue}'");

            IQuery query = _queryFactory.Query(sources.BaseTable);
            // The schemas must contain the base table, or the dictionary indexer throws
            // KeyNotFoundException. The base table's plain name serves as its alias.
            AddSelects(query, schemas[sources.BaseTable], sources.BaseTable);

            foreach (var join in sources.GetJoins(schemas))
            {
                var tableToJoin = join.GetTableToJoin();
                // The join's alias is appended to the table name, so a table joined twice under
                // different join aliases gives its columns different alias prefixes.
                AddSelects(query, tableToJoin, tableToJoin.TableName + join.JoinedTableAlias);
                join.ApplyJoin(query);
            }

            foreach (var where in sources.GetWheres(schemas))
            {
                where.ApplyWhere(query);
            }

            // GetAttrValue always returns the GID as a string by default (see DialogDataProvider)
            var qualifiedKeyColumn = $"{sources.BaseTable}.{primaryKeyName}";
            // The ID column is compared as an integer only when the text parses; any other key
            // column, or unparsable text, is compared as a string. Example: "42" on the ID column
            // becomes Where(column, 42), and "A7" stays a string.
            query = primaryKeyName == _geosProConstants.IDColumn && int.TryParse(primaryKeyValue, out var idValue)
                ? query.Where(qualifiedKeyColumn, idValue)
                : query.Where(qualifiedKeyColumn, primaryKeyValue);

            Log.Debug($"report query: {query.CompileQueryForLog(_queryFactory)}");

            var converter = _reportConverterFactory.CreateReportConverter(reportAlias, sources, _databaseType);
            // Get runs the query, and ToList reads every row before conversion. When no row
            // matches, the converter receives an empty list.
            return converter.ConvertReport(schemas, reportSettings, query.Get().ToList());
        }

        private void AddSelects(IQuery query, TableSchema table, string tableAlias)
        {
            var columnPrefix = TableNameUtilsCommon.DeconstructTableName(tableAlias);
            foreach (var column in table.ColumnList)
            {
                // The stripped alias prefix and the column name are joined first, and then the
                // whole name goes through the database type's name utilities.
                var columnAlias = _tableNameUtils.MakeDatabaseConform(columnPrefix + column.Name);
                if (column.Type == GeosProConstants.PointType)
                {
                    // an ePoint keeps its point in the geometry column {column}_SPA, read as WKT (see DialogDataProvider)
                    var pointColumn = $"[{tableAlias}].[{column.Name}{_geosProConstants.SpaPostfix}]";
                    // On SQL Server the geometry is turned into text with the STAsText method on
                    // the column; any other database type gets the ST_AsText function form. Both
                    // are raw SQL because the alias is written in brackets by hand.
                    query.SelectRaw(_databaseType == DatabaseType.SqlServer
                        ? $"{pointColumn}.STAsText() AS [{columnAlias}]"
                        : $"ST_AsText({pointColumn}) AS [{columnAlias}]");
                }
                else
                {
                    // Every column that is not a point goes through the query builder's Select
                    // under the same alias form.
                    query.Select($"{tableAlias}.{column.Name} as {columnAlias}");
                }
            }
        }
    }
}
