/*
 * Holds the data of one IReport, identified by TableName and Gid. It has text attributes, a
 * nullable Baujahr, two nullable dimensions and a LetzteAenderung date, and lists of
 * Abwasserknoten, Deckel, Einstiegshilfe and EinAuslauf items.
 */
using System;
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Schachtprotokoll
{
    public class ReportSchachtprotokoll: IReport
    {
        public string TableName { get; set; }
        public string Gid { get; set; }

        public string Bezeichnung { get; set; }

        public string Standortname { get; set; }

        public string Bemerkung { get; set; }

        public int? Baujahr { get; set; }

        public string Status { get; set; }

        public int? Dimension1 { get; set; }

        public int? Dimension2 { get; set; }

        public string Funktion { get; set; }

        public string FunktionHierarchisch { get; set; }

        public string NutzungsartIst { get; set; }

        public string Material { get; set; }

        public string Sanierungsbedarf { get; set; }

        public string BaulicherZustand { get; set; }

        public string Datenherr { get; set; }

        public string Datenlieferant { get; set; }

        public DateTime? LetzteAenderung { get; set; }

        public string Eigentuemer { get; set; }

        public string Betreiber { get; set; }
        
        /// <summary>
        /// All four lists start empty, not null, so items can be added without a null check; a
        /// setter can still replace one with null.
        /// </summary>
        public IList<Abwasserknoten> Abwasserknoten { get; set; } = new List<Abwasserknoten>();

        public IList<Deckel> Deckel { get; set; } = new List<Deckel>();

        public IList<Einstiegshilfe> Einstiegshilfe { get; set; } = new List<Einstiegshilfe>();

        public IList<EinAuslauf> EinAuslauf { get; set; } = new List<EinAuslauf>();
    }
}
