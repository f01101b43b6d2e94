/*
 * Holds one setting as a key, a user and a value string.
 */
namespace Garrolor.CH.GeosProServicesApi.Domain.Models.Settings
{
    public class G5Setting
    {
        public string Key { get; set; }

        public string User { get; set; }

        public string Value { get; set; }
    }
}
