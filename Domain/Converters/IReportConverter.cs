/*
 * Declares the last step of a report: query result objects are turned into one IReport, using the
 * table schemas looked up by name and the report's settings.
 */
using System;
using System.Collections.Generic;
using Garrolor.CH.GeosProServicesApi.Domain.Dto;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Data;
using Garrolor.CH.GeosProServicesApi.Domain.Models.Settings;

namespace Garrolor.CH.GeosProServicesApi.Domain.Converters {
    public interface IReportConverter {
        IReport ConvertReport(IDictionary<string, TableSchema> schemas, G5TableSettings reportSettings,
            IList<Object> queryResult);
    }
}
