/*
 * Checks that the geometry text of ePoint and eGeometry fields contains no keywords of the wrong
 * geometry kind, using a plain case-insensitive substring search rather than parsing. ePoint
 * fields are checked as points, and eGeometry fields are checked as line strings when their Topo
 * is eTopoPoly or as polygons when it is eTopoSurface or eTopoArea. Any other eGeometry, including
 * one without EGeometry settings, is reported as an unknown geometry type. A failed schema lookup
 * yields its message as the only result, and being breaking, any finding ends the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog;
using Garrolor.CH.GeosProServicesApi.Domain.Dto.Validation;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Providers;
using Garrolor.CH.GeosProServicesApi.Validation.Validators.Common;
using Garrolor.CH.Utils.Result;

namespace Garrolor.CH.GeosProServicesApi.Validation.Validators.Spatial
{
    public class GeometryTypeValidator : BreakingValidator
    {
        private readonly IDataModelProvider _provider;

        public GeometryTypeValidator(IDataModelProvider provider)
        {
            _provider = provider;
        }

        protected override IList<ValidationResult> Validate(FieldGroup fieldGroup, string friendlyTableName)
        {
            Result<TableSchema> schemaResult = _provider.GetSchema(fieldGroup.TableName);
            
            if (schemaResult.Success) return ValidateGeometryTypes(fieldGroup, schemaResult.Value, friendlyTableName);
            else return new List<ValidationResult>
            {
                new ValidationResult(schemaResult.ToPrettyString())
            };
        }


        private static IList<ValidationResult> ValidateGeometryTypes(FieldGroup fieldGroup, TableSchema schema, string friendlyTableName)
        {
            var validationResults = new List<ValidationResult>();
            var relevantFields =
                FieldObjectsToValidate(fieldGroup.FieldObjects)
                    .Where(fieldObject => fieldObject.InterlisType == "ePoint" ||
                                          fieldObject.InterlisType == "eGeometry");

            foreach (var fieldObject in relevantFields)
            {
                var value = fieldObject.Value as string;

                // Null, empty and non-string values are skipped before any type check, so they
                // never produce an unknown-type result.
                if (string.IsNullOrEmpty(value)) continue;
                
                if (fieldObject.InterlisType == "ePoint")
                {
                    if (ForbiddenElementsForPoint(value))
                    {
                        var geometryHasForbiddenElements = new ValidationResult(
                            ValidationError.GeometryType,
                            fieldObject,
                            friendlyTableName,
                            new List<object> {"Point has forbidden elements", value});
                        validationResults.Add(geometryHasForbiddenElements);
                    }
                    // ePoint fields stop here whether or not they failed, so they never reach the
                    // unknown-type result below.
                    continue;
                }

                if (fieldObject.InterlisType == "eGeometry" && fieldObject.EGeometry != null)
                {
                    // Topo values are compared exactly, so any difference in case or spelling
                    // falls through to the unknown-type result.
                    if (fieldObject.EGeometry.Topo == "eTopoPoly")
                    {
                        if (!ForbiddenElementsForLineString(value)) continue;
                        var geometryHasForbiddenElements = new ValidationResult(
                            ValidationError.GeometryType,
                            fieldObject,
                            friendlyTableName,
                            new List<object> {"LineString has forbidden elements", value});
                        validationResults.Add(geometryHasForbiddenElements);
                        continue;
                    }

                    if (fieldObject.EGeometry.Topo == "eTopoSurface" ||
                        fieldObject.EGeometry.Topo == "eTopoArea")
                    {
                        if (!ForbiddenElementsForPolygon(value)) continue;
                        var geometryHasForbiddenElements = new ValidationResult(
                            ValidationError.GeometryType,
                            fieldObject,
                            friendlyTableName,
                            new List<object> {"Polygon has forbidden elements", value});
                        validationResults.Add(geometryHasForbiddenElements);
                        continue;
                    }
                }

                // Reached by eGeometry fields whose EGeometry is null or whose Topo matches none
                // of the three handled names.
                var unknownGeometryTypeValidationResult = new ValidationResult(
                    ValidationError.GeometryType,
                    fieldObject,
                    friendlyTableName,
                    new List<object> {"Unknown geometry type", value});
                validationResults.Add(unknownGeometryTypeValidationResult);
            }
            
            return validationResults;
        }

        /// <summary>
        /// Example: "POLYGON((0 0,1 0,1 1,0 0))" contains none of the listed keywords and passes,
        /// while "LINESTRING(0 0,1 1)" fails. Because the match is on substrings, a keyword
        /// appearing anywhere in the text counts.
        /// </summary>
        static bool ForbiddenElementsForPolygon(string wkt)
        {
            var forbiddenArray = new List<string>();
            forbiddenArray.Add("LINESTRING");
            forbiddenArray.Add("POINT");
            forbiddenArray.Add("CIRCULARSTRING");
            forbiddenArray.Add("COMPOUNDCURVE");
            var wktUc = wkt.ToUpper();
            return forbiddenArray.Any(x => wktUc.Contains(x));
        }
        
        /// <summary>
        /// Example: "LINESTRING(0 0,1 1)" passes, while any text containing POINT or POLYGON
        /// anywhere, such as "POINT(1 2)", fails.
        /// </summary>
        static bool ForbiddenElementsForLineString(string wkt)
        {
            var forbiddenArray = new List<string>();
            forbiddenArray.Add("POLYGON");
            forbiddenArray.Add("POINT");
            var wktUc = wkt.ToUpper();
            return forbiddenArray.Any(x => wktUc.Contains(x));
        }

        /// <summary>
        /// Example: "POINT(1 2)" passes and "LINESTRING(0 0,1 1)" fails. CIRCULARSTRING is listed
        /// on its own because it does not contain LINESTRING as a substring.
        /// </summary>
        static bool ForbiddenElementsForPoint(string wkt)
        {
            var forbiddenArray = new List<string>();
            forbiddenArray.Add("POLYGON");
            forbiddenArray.Add("LINESTRING");
            forbiddenArray.Add("CIRCULARSTRING");
            forbiddenArray.Add("COMPOUNDCURVE");
            var wktUc = wkt.ToUpper();
            return forbiddenArray.Any(x => wktUc.Contains(x));
        }
    }
}
