/*
 * Names the kind of database server behind one configured database.
 */
namespace Garrolor.CH.GeosProServicesApi.Persistence.Configuration
{
	public enum DatabaseType
	{
		SqlServer,
		PostGreSQL,
		SqLite,
		Oracle
	}
}
