/*
 * Exposes names for the Flaechenverzeichnis schema, each passed through the ITableNameUtils that
 * ConstantsBase selects for the DatabaseType given at construction. Every property is
 * expression-bodied, so MakeDatabaseConform runs again on each read rather than once, and a caller
 * reading names in a loop pays for that call every time. Two instances built for different
 * database types can return different spellings for the same property, so use an instance that
 * matches the database the query runs against.
 */
using Garrolor.CH.GeosProServicesApi.Persistence.Configuration;

namespace Garrolor.CH.GeosProServicesApi.Domain.Constants
{
    public class FlaechenverzeichnisConstants : ConstantsBase
    {
        public FlaechenverzeichnisConstants(DatabaseType databaseType) : base(databaseType)
        {
        }

        /// <summary>
        /// This is a prefix rather than a whole name, yet it goes through the same conversion as
        /// the full names below.
        /// </summary>
        public string TopicPrefix => TableNameUtils.MakeDatabaseConform("Reg");
        public string Grundstueck => TableNameUtils.MakeDatabaseConform("Grundstueck");
        /// <summary>
        /// The literal, with its underscores and case, is what MakeDatabaseConform receives;
        /// GSPlan, GSFlurname and GSLFP differ from their literals, so search by the string when
        /// matching database names.
        /// </summary>
        public string GSPlan => TableNameUtils.MakeDatabaseConform("GS_zu_Plan");
        public string Plan => TableNameUtils.MakeDatabaseConform("Plan");
        public string GSFlurname => TableNameUtils.MakeDatabaseConform("GS_zu_Flurname");
        public string Flurname => TableNameUtils.MakeDatabaseConform("Flurname");
        public string Anteile => TableNameUtils.MakeDatabaseConform("Anteile");
        public string Eigentuemer => TableNameUtils.MakeDatabaseConform("Eigentuemer");
        public string Kulturarten => TableNameUtils.MakeDatabaseConform("Kulturarten");
        public string Objektname => TableNameUtils.MakeDatabaseConform("Objektname");
        public string Einzelobjekt => TableNameUtils.MakeDatabaseConform("Einzelobjekt");
        public string EOObjektname => TableNameUtils.MakeDatabaseConform("EOObjektname");
        public string Objektnummer => TableNameUtils.MakeDatabaseConform("Objektnummer");
        public string Gebaeudenummer => TableNameUtils.MakeDatabaseConform("Gebaeudenummer");
        public string Gebaeudeadresse => TableNameUtils.MakeDatabaseConform("Gebaeudeadresse");
        public string GSLFP => TableNameUtils.MakeDatabaseConform("GS_zu_LFP");
        public string LFP => TableNameUtils.MakeDatabaseConform("LFP");
        public string Anmerkung => TableNameUtils.MakeDatabaseConform("Anmerkung");
        public string Bemerkungen => TableNameUtils.MakeDatabaseConform("Bemerkungen");
        public string FlVerzeichnis => TableNameUtils.MakeDatabaseConform("FlVerzeichnis");
        public string Mutation => TableNameUtils.MakeDatabaseConform("Mutation");
        public string GrundstueckRef => TableNameUtils.MakeDatabaseConform("GrundstueckRef");
        public string PlanRef => TableNameUtils.MakeDatabaseConform("PlanRef");
        public string FlurnameRef => TableNameUtils.MakeDatabaseConform("FlurnameRef");
        public string EigentuemerRef => TableNameUtils.MakeDatabaseConform("EigentuemerRef");
        /// <summary>
        /// The literal writes "GS" in upper case while the property name does not, so the property
        /// name is no reliable guide to the string sent.
        /// </summary>
        public string BerechtigtGsRef => TableNameUtils.MakeDatabaseConform("BerechtigtGSRef");
        public string Objekt => TableNameUtils.MakeDatabaseConform("Objekt");
        public string Lokalisation => TableNameUtils.MakeDatabaseConform("Lokalisation");
        public string LFPRef => TableNameUtils.MakeDatabaseConform("LFPRef");
        public string Gueltigkeit => TableNameUtils.MakeDatabaseConform("Gueltigkeit");
        public string Art => TableNameUtils.MakeDatabaseConform("Art");
        public string MutRef => TableNameUtils.MakeDatabaseConform("MutRef");
    }
}
