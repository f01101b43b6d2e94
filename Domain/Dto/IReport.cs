namespace Garrolor.CH.GeosProServicesApi.Domain.Dto
{
    /// <summary>
    ///     The data of one report (Flaechenverzeichnis, Schachtprotokoll) as a report converter fills it.
    /// </summary>
    public interface IReport
    {
    }
}
