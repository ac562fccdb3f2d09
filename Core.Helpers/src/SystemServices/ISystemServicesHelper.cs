/*
 * Sets up a last-response-time updater for a service identified either by a SystemServiceName
 * value or by a name string.
 */
using Core.Db.Models;

namespace Core.Helpers.SystemServices
{
    public interface ISystemServicesHelper
    {
        void SetupLastResponseTimeUpdater(SystemServiceName systemService);
        void SetupLastResponseTimeUpdater(string serviceName);
    }
}
