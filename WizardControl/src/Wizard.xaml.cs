using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WizardControl.Views;

namespace WizardControl {
    /// <summary>
    /// Interaction logic for Wizard.xaml
    /// </summary>
    public partial class Wizard : UserControl {

        public Wizard() {
            InitializeComponent();
            VisitedPages = new Stack<Int32>();
            m_Pages = new List<IPage>();
        }

        public delegate void WizardCancelledEvent(object sender, EventArgs args);
        public delegate void WizardFinishedEvent(object sender, object outputData);

        public event WizardCancelledEvent WizardCancelled;
        public event WizardFinishedEvent WizardFinished;


        /// <summary>
        /// NEXT_PAGE is a sentinel result of NextPageNumber, so real pages should not use it as
        /// their number. FINISH_PAGE is the number of the page the wizard finishes on.
        /// </summary>
        public const int FINISH_PAGE = -1;
        public const int NEXT_PAGE = 0;


        private List<IPage> m_Pages; // pages defined to the wizard control. this collection defines the flow of the wizard

        public object Output { get; set; } // output data provided by the wizard control as it finishes
        public IPage ActivePage { // get/set the current active page on the wizard.
            get {
                IPage activeWizardPage = null;
                // This is null until a registered page has been shown.
                if(this.ccPage.Content is IPage) { // if the content for the control is a wizard page, return it to the caller
                    activeWizardPage = (IPage) this.ccPage.Content;
                }
                return activeWizardPage;
            }
            set {
                // if we can find the page we want to go to in the registered page collection, set it up, pull in the view, etc.
                if(value != null && m_Pages.Contains(value)) {
                    IPage currentPage = this.ActivePage;
                    if(currentPage != null) {
                        currentPage.PageDeactivated();
                    }

                    // The content must be swapped before SetUpPage, which reads ActivePage back
                    // from ccPage.Content. PageActivated runs last, so the buttons and caption are
                    // already set when the page is told it is active.
                    this.ccPage.Content = value;
                    this.SetUpPage();
                    value.PageActivated();
                }
            }
        }

        /// <summary>
        /// Register a page with this wizard set.
        /// </summary>
        /// <param name="page"></param>
        public void AddPage(IPage page) {
            m_Pages.Add(page);
            page.ParentWizard = this;
        }

        /// <summary>
        /// unregister a page from this wizard set
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public bool RemovePage(IPage page) {
            // Removing a page does not change the page currently displayed.
            return m_Pages.Remove(page);
        }

        public void Clear() {
            // this will get rid of all of the registered pages...
            m_Pages.Clear();
        }

        /// <summary>
        /// This method will move the wizard to the page specified by the caller.
        /// 
        /// If transferOutputData is true, we will also grab output data from the 
        /// previous page (usually, but not necessarily, the currently active page) and 
        /// supply this to the page at pageNumber as input data. 
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <param name="transferOutputData"></param>
        public void GotoPage(int pageNumber, bool transferOutputData) {
            // The first registered page with a matching number wins. If no page matches, nothing
            // happens.
            var page = this.m_Pages.Where(p => p.PageNumber().Equals(pageNumber)).FirstOrDefault();
            if(page != null) {
                if(transferOutputData) {
                    // Input is handed over before the switch, while ActivePage is still the old
                    // page, so the new page has its input by the time PageActivated runs.
                    page.InputData = this.ActivePage == null ? null : this.ActivePage.OutputData;
                }
                this.ActivePage = page;
            }
        }

        /// <summary>
        /// search the list of registered pages for the next page greater than the current page... 
        /// 
        /// Pages with lower or equal page numbers will be ignored completely...
        /// </summary>
        public void GotoNextPage() {
            IPage currentPage = this.ActivePage;
            // ActivePage must already be set, for example by StartWizard, before moving forward.
            if(currentPage.ValidatePage()) {
                int currentPageNumber = currentPage.PageNumber();
                int nextPageNumber = currentPage.NextPageNumber();
                object outputData = currentPage.OutputData;
                
                // NEXT_PAGE means the lowest registered page number above the current one. For
                // example, from page 2 with pages 1, 3 and 5 registered, it goes to 3.
                if(nextPageNumber == Wizard.NEXT_PAGE) {
                    // try to walk the list of registered pages and send the user to the first page after the current page...
                    var nextPage = (from page in this.m_Pages where page.PageNumber() > currentPageNumber orderby page.PageNumber() select page).FirstOrDefault();
                    // with no later page there is nowhere to go, so the wizard stays on this page
                    if(nextPage == null) {
                        return;
                    }
                    // set up the next page, then move it into place...
                    nextPage.InputData = outputData;
                    this.ActivePage = nextPage;
                }
                else {
                    // move the wizard to the specified next page
                    this.GotoPage(nextPageNumber, true);
                    
                }
                // push the current page on the "visited pages" stack
                this.VisitedPages.Push(currentPageNumber);
            }
            
        }

        /// <summary>
        /// we keep track of where we have been and move back 1 page in the
        /// visited pages stack.
        /// </summary>
        public void GotoPreviousPage() {
            if(VisitedPages.Count > 0) {
                // Going back does not transfer data, so the earlier page keeps its previous
                // InputData. Popping without pushing lets repeated Back walk the whole history. An
                // empty stack does nothing.
                int lastPageNumber = VisitedPages.Pop();
                this.GotoPage(lastPageNumber, false);
            }
        }

        /// <summary>
        /// Initialize the wizard with an input object (probably your input data) and
        /// a starting page.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="startPage"></param>
        public void StartWizard(object input, int startPage) {
            this.GotoPage(startPage, false);
            if(this.ActivePage != null) {
                // This input is assigned after the start page has been activated, so its
                // PageActivated runs before this input is in place.
                this.ActivePage.InputData = input;
            }
        }

        /// <summary>
        /// This holds page numbers, not page references, so Back looks each page up again by
        /// number.
        /// </summary>
        private Stack<Int32> VisitedPages { get; set; }

        /// <summary>
        /// establish the enabled/disabled state of the command buttons on the wizard 
        /// control based on what the wizard page wants. Also, set the caption label
        /// on the page...
        /// </summary>
        private void SetUpPage() {
            // The Allow* results are read only when a page becomes active, not as the user edits
            // the page.
            IPage activePage = this.ActivePage;
            if(activePage != null) {
                this.btnFinish.IsEnabled = activePage.AllowFinish();
                this.btnForward.IsEnabled = activePage.AllowForward();
                this.btnBack.IsEnabled = activePage.AllowBack();
                this.btnCancel.IsEnabled = activePage.AllowCancel();
                this.lblPageCaption.Content = activePage.PageCaption();
            }
        }

        #region Button handlers...

        private void btnForward_Click(object sender, RoutedEventArgs e) {
            this.GotoNextPage();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e) {
            this.GotoPreviousPage();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            if(this.WizardCancelled != null) {
                this.WizardCancelled(this, new EventArgs());
            }
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e) {
            // call any registered WizardFinished delegate that has been registered...
            if(this.WizardFinished != null) {
                // Output is only updated when a WizardFinished handler is subscribed.
                this.Output = this.ActivePage.OutputData;
                this.WizardFinished(this, this.Output);
            }
        }

        #endregion
    }
}
