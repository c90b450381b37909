using Models;
using Providers;

namespace Services
{
    /// <summary>
    /// Holds the user's configuration for the whole program and keeps it through the provider
    /// named by the UserConfigurationProvider setting.
    /// </summary>
    public class UserConfigurationService
    {
        static UserConfigurationService()
        {
            UserConfig = new UserConfiguration();
        }

        public static UserConfiguration UserConfig { get; private set; }

        /// <summary>
        /// Fills UserConfig; false, with the reason, when the configuration could not be read.
        /// </summary>
        public bool LoadUserConfiguration(out string errorMsg)
        {
            var provider = ProviderFactory.CreateUserConfigurationProvider();
            if (provider == null)
            {
                errorMsg = ProviderError.Format("UserConfigurationProvider");
                return false;
            }
            UserConfig = provider.LoadUserConfiguration(out errorMsg);
            return string.IsNullOrEmpty(errorMsg);
        }

        public bool SaveUserConfiguration(out string errorMsg)
        {
            var provider = ProviderFactory.CreateUserConfigurationProvider();
            if (provider == null)
            {
                errorMsg = ProviderError.Format("UserConfigurationProvider");
                return false;
            }
            return provider.SaveUserConfiguration(UserConfig, out errorMsg);
        }
    }
}
