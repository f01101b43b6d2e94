/*
 * Supplies names for the Schachtprotokoll schema in two forms: static readonly prefixes and a full
 * table name kept exactly as written, and instance properties whose literals pass through the
 * inherited ITableNameUtils for the DatabaseType given at construction. Only the instance
 * properties are adjusted per database, so code that mixes the two must not assume they share
 * spelling rules. Each instance property reruns MakeDatabaseConform on every read.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Constants
{
    public class SchachtprotokollConstants : ConstantsBase
    {
        public static readonly string OrganisationTablePrefix = "A10";
        public static readonly string OrganisationTopicPrefix = "Adm";
        /// <summary>
        /// The literal repeats the two prefixes above joined by underscores, "A10" + "_" + "Adm" +
        /// "_OrganisationABW", but is not built from them, so changing either prefix leaves this
        /// name as it is.
        /// </summary>
        public static readonly string TableAdmOrganisationAbw = "A10_Adm_OrganisationABW";
        public static readonly string TopicPrefix = "Sie";

        public SchachtprotokollConstants(DatabaseType databaseType) : base(databaseType)
        {
        }

        public string Normschacht => TableNameUtils.MakeDatabaseConform("Normschacht");
        public string Spezialbauwerk => TableNameUtils.MakeDatabaseConform("Spezialbauwerk");
        public string Abwasserknoten => TableNameUtils.MakeDatabaseConform("Abwasserknoten");
        public string Deckel => TableNameUtils.MakeDatabaseConform("Deckel");
        public string Einstiegshilfe => TableNameUtils.MakeDatabaseConform("Einstiegshilfe");
        public string Gemeinde => TableNameUtils.MakeDatabaseConform("Gemeinde");
        public string Kanton => TableNameUtils.MakeDatabaseConform("Kanton");
        public string Amt => TableNameUtils.MakeDatabaseConform("Amt");
        public string Privat => TableNameUtils.MakeDatabaseConform("Privat");
        public string Organisation => TableNameUtils.MakeDatabaseConform("Organisation");
        /// <summary>
        /// The only instance property that converts one of the static names: the static field keeps
        /// its written form while this returns the database-specific spelling of the same table.
        /// </summary>
        public string TableOrganisationAbw => TableNameUtils.MakeDatabaseConform(TableAdmOrganisationAbw);
        public string Abwasserverband => TableNameUtils.MakeDatabaseConform("Abwasserverband");
        public string Abwasserreinigungsanlage => TableNameUtils.MakeDatabaseConform("Abwasserreinigungsanlage");
        public string GenossenschaftKorporation => TableNameUtils.MakeDatabaseConform("Genossenschaft_Korporation");
        public string Haltungspunkt => TableNameUtils.MakeDatabaseConform("Haltungspunkt");
        public string Haltung => TableNameUtils.MakeDatabaseConform("Haltung");
        public string Rohrprofil => TableNameUtils.MakeDatabaseConform("Rohrprofil");
        public string AbwasserbauwerkRef => TableNameUtils.MakeDatabaseConform("AbwasserbauwerkRef");
        public string EigentuemerRef => TableNameUtils.MakeDatabaseConform("EigentuemerRef");
        public string BetreiberRef => TableNameUtils.MakeDatabaseConform("BetreiberRef");
        public string AbwassernetzelementRef => TableNameUtils.MakeDatabaseConform("AbwassernetzelementRef");
        /// <summary>
        /// These two literals begin with a lower-case letter, unlike the properties exposing them,
        /// and that exact case is what the conversion receives.
        /// </summary>
        public string VonHaltungspunktRef => TableNameUtils.MakeDatabaseConform("vonHaltungspunktRef");
        public string NachHaltungspunktRef => TableNameUtils.MakeDatabaseConform("nachHaltungspunktRef");
        public string RohrprofilRef => TableNameUtils.MakeDatabaseConform("RohrprofilRef");
        public string Status => TableNameUtils.MakeDatabaseConform("Status");
        public string Funktion => TableNameUtils.MakeDatabaseConform("Funktion");
        /// <summary>
        /// The literal has a capital H that the property name lacks, as with Baulicherzustand
        /// below.
        /// </summary>
        public string Funktionhierarchisch => TableNameUtils.MakeDatabaseConform("FunktionHierarchisch");
        public string NutzungsartIst => TableNameUtils.MakeDatabaseConform("Nutzungsart_Ist");
        public string Material => TableNameUtils.MakeDatabaseConform("Material");
        public string Sanierungsbedarf => TableNameUtils.MakeDatabaseConform("Sanierungsbedarf");
        public string Baulicherzustand => TableNameUtils.MakeDatabaseConform("BaulicherZustand");
        public string Deckelform => TableNameUtils.MakeDatabaseConform("Deckelform");
        public string Art => TableNameUtils.MakeDatabaseConform("Art");
        public string Profiltyp => TableNameUtils.MakeDatabaseConform("Profiltyp");
        public string DatenherrRef => TableNameUtils.MakeDatabaseConform("DatenherrRef");
        public string DatenlieferantRef => TableNameUtils.MakeDatabaseConform("DatenlieferantRef");
    }
}
