using System.Collections.Generic;

namespace Views
{
    public interface ISaveItemsView : IView
    {
        List<IQueryView> QueryViewsToSave { get; set; }
        /// <summary>
        /// The subset of QueryViewsToSave the user ticked.
        /// </summary>
        List<IQueryView> QueriesSelectedToSave { get; set; }
    }
}
