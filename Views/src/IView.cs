namespace Views
{
    /// <summary>
    /// Marks a view; a view is handed to the view factory as the owner of the dialogs it opens.
    /// </summary>
    public interface IView
    {
    }
}
