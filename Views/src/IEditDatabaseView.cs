namespace Views
{
    /// <summary>
    /// The dialog that edits a database through its plug-in's editor.
    /// </summary>
    public interface IEditDatabaseView : IView
    {
    }
}
