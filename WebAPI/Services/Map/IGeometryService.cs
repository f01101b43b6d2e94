using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Services.Map
{
	public interface IGeometryService
	{
		IList<(string TableName, string GeometryWkt)> GetGeometries(DatabaseConfiguration databaseConfiguration, string tableName, string geomColumn, string idColumn, IList<string> ids);
	}
}
