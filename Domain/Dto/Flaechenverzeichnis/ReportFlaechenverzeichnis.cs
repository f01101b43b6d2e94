/*
 * Holds the data of one IReport as flat text, number and date properties plus lists of Anmerkung,
 * Eigentuemer, Bodenbedeckung, Gebaeude and Einzelobjekt items. Every number and date is nullable
 * except Erstelldatum.
 */
using System;
using System.Collections.Generic;

namespace Garrolor.CH.GeosProServicesApi.Domain.Dto.Flaechenverzeichnis
{
    public class ReportFlaechenverzeichnis: IReport
    {
        public string Gueltigkeit { get; set; }

        public string GrundstuecksNr { get; set; }

        public string GrundstuecksArt { get; set; }

        public string PlanNr { get; set; }

        public double? FlaecheGrundbuch { get; set; }

        public double? TechnischeFlaeche { get; set; }

        public DateTime? DatumLetzteAenderung { get; set; }

        public string Flurname { get; set; }

        public DateTime? LetzteHandaenderung { get; set; }

        public string Eigentumsform { get; set; }

        public string MutationsNr { get; set; }

        /// <summary>
        /// Unlike Eigentuemer, Bodenbedeckungen and Gebaeude, this list has no initializer and
        /// stays null until assigned; the same holds for BemerkungsBeschriebe and Einzelobjekte.
        /// </summary>
        public IList<Anmerkung> Anmerkungen { get; set; }

        public IList<Eigentuemer> Eigentuemer { get; set; } = new List<Eigentuemer>();

        public IList<Bodenbedeckung> Bodenbedeckungen { get; set; } = new List<Bodenbedeckung>();

        public IList<Gebaeude> Gebaeude { get; set; } = new List<Gebaeude>();

        public IList<string> BemerkungsBeschriebe { get; set; }

        public IList<Einzelobjekt> Einzelobjekte { get; set; }

        /// <summary>
        /// Not nullable, so when it is not set it holds DateTime.MinValue, not null.
        /// </summary>
        public DateTime Erstelldatum { get; set; }

        public Herausgeber Herausgeber { get; set; }
    }
}
