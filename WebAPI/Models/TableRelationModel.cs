/*
 * Data holder for a table's link to its parent table and id column. Its three lists start empty
 * and can only be filled, never replaced.
 */
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Models
{
	public class TableRelationModel
	{
		public string ParentTableName { get; set; }
		public string TableName { get; set; }
		public string IdColumn { get; set; }
		public List<string> ForeignKeyColumns { get; } = new List<string>();
		public List<string> ForeignKeyValues { get; } = new List<string>();
		public List<string> ForeignTableIds { get; } = new List<string>();
	}
}
