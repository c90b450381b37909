/*
 * Holds one process-wide IViewFactory in a static property that can be set once until cleared.
 */
namespace Views
{
    public class ViewManager
    {
        public static IViewFactory ViewFactory { get; private set; }

        /// <summary>
        /// Returns false and keeps the current factory if one is already set, so StopFactory must
        /// run before a new one is installed.
        /// </summary>
        public static bool StartFactory(IViewFactory viewFactory)
        {
            bool retVal = false;
            if (ViewFactory == null)
            {
                ViewFactory = viewFactory;
                retVal = true;
            }
            return retVal;
        }

        public static void StopFactory()
        {
            ViewFactory = null;
        }
    }
}
