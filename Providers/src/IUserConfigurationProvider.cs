/*
 * Contract for loading and saving the UserConfiguration, with failures described through an out
 * message.
 */
using Models;

namespace Providers
{
    public interface IUserConfigurationProvider
    {
        UserConfiguration LoadUserConfiguration(out string errorMsg);
        bool SaveUserConfiguration(UserConfiguration userConfig, out string errorMsg);
    }
}
