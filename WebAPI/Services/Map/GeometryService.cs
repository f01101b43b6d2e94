/*
 * Reads geometries for a set of ids from one table column and returns each as a pair of GeoJSON
 * and WKT text. A new provider is created from the full database configuration on every call, and
 * the request is passed to it unchanged.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Map;
using System;
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services.Map
{
	public class GeometryService : IGeometryService
	{
		private readonly IGeometryProviderFactory _geometryProviderFactory;

		public GeometryService(IGeometryProviderFactory geometryProviderFactory)
		{
			_geometryProviderFactory = geometryProviderFactory ?? throw new ArgumentNullException(nameof(geometryProviderFactory));
		}

		public IList<(string GeoJson, string Wkt)> GetGeometries(DatabaseConfiguration databaseConfiguration, string tableName, string geomColumn, string idColumn, IList<string> ids)
		{
			var provider = _geometryProviderFactory.CreateProvider(databaseConfiguration);
			return provider.GetGeometries(tableName, geomColumn, idColumn, ids);
		}
	}
}
