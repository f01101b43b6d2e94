/*
 * Computes a bounding box parameter string from WKT geometries, image height and width, an
 * optional scale and a border width.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services.Map
{
	public interface IBoundingBoxService
	{
		string GetBoundingBoxParameter(DatabaseConfiguration databaseConfiguration, IList<string> wkts, int height, int width, int? scale, double borderWidth);
	}
}
