/*
 * Holds the parameters of a dialog request as settable properties: database alias, table, id
 * column and ids, plus optional paging, sorting and a filter text.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Dialog
{
    public class DialogRequestArguments
    {
        public string DatabaseAlias { get; set; }


        public string TableName { get; set; }


        public string IdColumn { get; set; }


        public string Ids { get; set; }


        /// <summary>
        /// Nullable, so a request may leave out paging.
        /// </summary>
        public int? PageSize { get; set; }


        public int? CurrentPage { get; set; }


        public string SortTable { get; set; }


        public string SortColumn { get; set; }


        public string SortDirection { get; set; }


        public string FilterText { get; set; }
    }
}
