namespace Services
{
    /// <summary>
    /// How the values of an exported row are separated.
    /// </summary>
    public enum QueryExportType
    {
        Grid,
        CSV,
        Tab
    }
}
