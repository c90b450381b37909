namespace Models
{
    /// <summary>
    /// The user's own settings, kept between sessions by the user configuration provider.
    /// </summary>
    public class UserConfiguration : ModelBase
    {
    }
}
