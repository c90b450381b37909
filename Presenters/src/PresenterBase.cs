namespace Presenters
{
    /// <summary>
    /// The base class for all presenters
    /// </summary>
    /// <typeparam name="T">The type of the view for the presenter</typeparam>
    public abstract class PresenterBase<T>
    {
        #region Fields

        /// <summary>
        /// Set once by the constructor and never replaced, so a presenter stays bound to the same
        /// view for its whole life.
        /// </summary>
        private T _View;

        #endregion

        #region Properties

        /// <summary>
        /// The view of this presenter. Usually interfaces to allow for mock testing
        /// </summary>
        public T View {
            get { return _View; }
            private set { _View = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiate a new instance of the presenter with a view
        /// </summary>
        /// <param name="view">The <see cref="T"/> view of this presenter</param>
        protected PresenterBase(T view) {
            // The view is stored as given; a null view is not rejected here and would only fail
            // when a subclass first touches it.
            View = view;
        }
        #endregion
    }
}
