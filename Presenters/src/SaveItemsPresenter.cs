/*
 * Decides which modified query views get saved. The constructor keeps only dirty views and ticks
 * each of them for saving. The three actions then set QueriesSelectedToSave: the ticked subset on
 * save, an empty list on save-none, and null on cancel, which keeps cancel distinct from
 * save-none.
 */
using System.Collections.Generic;
using System.Linq;
using Views;

namespace Presenters
{
    public class SaveItemsPresenter : PresenterBase<ISaveItemsView>
    {
        public SaveItemsPresenter(ISaveItemsView view, List<IQueryView> queryViewsToSave)
            :base(view)
        {
            // queryViewsToSave must not be null, because LINQ's Where throws on a null source.
            View.QueryViewsToSave = queryViewsToSave.Where(queryView => queryView.IsDirty).ToList();
            foreach (var queryView in View.QueryViewsToSave)
            {
                queryView.SelectedForSaving = true;
            }
        }

        public void SaveItems()
        {
            View.QueriesSelectedToSave = View.QueryViewsToSave.Where(queryView => queryView.SelectedForSaving).ToList();
            if (View.QueriesSelectedToSave == null)
            {
                View.QueriesSelectedToSave = new List<IQueryView>();
            }
        }

        public void CancelSave()
        {
            View.QueriesSelectedToSave = null;
        }

        public void SaveNone()
        {
            View.QueriesSelectedToSave = new List<IQueryView>();
        }
    }
}
