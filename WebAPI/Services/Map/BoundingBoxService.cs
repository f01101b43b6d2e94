/*
 * Computes a map bounding box parameter from a list of WKT geometries. GeometryUnionSqlService
 * builds a SQL statement for the configured database, and that statement runs through a provider
 * chosen by the configuration's alias. BoundingBoxParameterService then turns the returned box
 * into a parameter string, using the image height and width, the optional scale and the border
 * width.
 */
using Garrolor.CH.GeosProServicesApi.Domain.Services;
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using Garrolor.CH.GeosProServicesApi.Providers.Factories.Map;
using System;
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services.Map
{
	public class BoundingBoxService : IBoundingBoxService
	{
		private readonly IBoundingBoxProviderFactory _boundingBoxProviderFactory;

		public BoundingBoxService(IBoundingBoxProviderFactory boundingBoxProviderFactory)
		{
			_boundingBoxProviderFactory = boundingBoxProviderFactory ?? throw new ArgumentNullException(nameof(boundingBoxProviderFactory));
		}

		public string GetBoundingBoxParameter(DatabaseConfiguration databaseConfiguration, IList<string> wkts, int height, int width, int? scale, double borderWidth)
		{
			var query = new GeometryUnionSqlService(databaseConfiguration).GetCalculateBoundingBoxStatement(wkts);
			var provider = _boundingBoxProviderFactory.CreateProvider(databaseConfiguration.Alias);
			var boundingBox = provider.GetBoundingBox(query);
			var boundingBoxParameterService = new BoundingBoxParameterService(height, width, scale, borderWidth);
			return boundingBoxParameterService.BuildBoundingBoxParameter(boundingBox);
		}
	}
}
