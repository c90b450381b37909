namespace Services
{
    /// <summary>
    /// How exported result sets are laid out in files; what each writes is told in
    /// QueryService.ExportResults.
    /// </summary>
    public enum QueryExportStyle
    {
        ColumnListWithHeaders,
        HeaderSameFile,
        NoHeaderSameFile,
        HeaderSeperateFileDatabaseName,
        HeaderSeperateFileServerName
    }
}
