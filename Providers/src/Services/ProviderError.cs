namespace Services
{
    internal static class ProviderError
    {
        /// <summary>
        /// The error text for a provider that could not be created from its setting.
        /// </summary>
        public static string Format(string settingName)
        {
            return string.Format("The provider could not be loaded. Check that the \"{0}\" setting names an assembly that holds it.", settingName);
        }
    }
}
