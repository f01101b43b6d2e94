/*
 * Declares three yes-or-no checks, each taking a topic and a table, for update, insert and delete.
 */
namespace Garrolor.CH.GeosProServicesApi.Providers.Settings
{
    public interface IPermissionSettingsProvider
    {
        bool GetIsUpdateEnabled(string topic, string table);

        bool GetIsInsertEnabled(string topic, string table);

        bool GetIsDeleteEnabled(string topic, string table);
    }
}
