/*
 * Reads the geometries of the given ids from one table's geometry column and returns each as a
 * GeoJSON and WKT pair.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services.Map
{
	public interface IGeometryService
	{
		IList<(string GeoJson, string Wkt)> GetGeometries(DatabaseConfiguration databaseConfiguration, string tableName, string geomColumn, string idColumn, IList<string> ids);
	}
}
