namespace WizardControl.Views {

    /// <summary>
    /// The IPage interface defines the, er... interface that a user control 
    /// is expected to support in order to function in the Wizard user control
    /// </summary>
    public interface IPage {

        /// <summary>
        /// Input data is provided to the wizard control to this property
        /// </summary>
        object InputData { get; set; }

        /// <summary>
        /// Output data is retrieved from this property and handed to the 
        /// next page as input data. When the wizard is completed/finished, 
        /// this will be made available to the caller as well.
        /// </summary>
        object OutputData { get; set; }

        /// <summary>
        /// This property provide a link back to the wizard instance that is controlling
        /// this  page.
        /// </summary>
        Wizard ParentWizard { get; set; }

        /// <summary>
        /// Each page returns its unique page number from this method. In your user control, 
        /// you should define the page numbers to the wizard control in a constant or enumeration 
        /// so that defining the flow through your wizardry is manageable. 
        /// </summary>
        /// <returns></returns>
        int PageNumber();

        /// <summary>
        /// This pages should return a short string that identifies what wizard page the user is on.
        /// For example, you might have a caption like "Step 2 of 5: Enter your details..."
        /// </summary>
        string PageCaption();

        /// <summary>
        /// Control the state of the big FINISH button based on the state of your user entry on this page 
        /// </summary>
        bool AllowFinish();

        /// <summary>
        /// Control the state of the CANCEL button based upon the state of the user entry on this page
        /// </summary>
        bool AllowCancel();

        /// <summary>
        /// Should the fickle user be allowed to go to the previous page?
        /// </summary>
        /// <returns></returns>
        bool AllowBack();

        /// <summary>
        /// Should the finickle user be allowed to go on to the next page?
        /// </summary>
        /// <returns></returns>
        bool AllowForward();

        /// <summary>
        /// Do validation of user entered data on this page during this method. 
        /// </summary>
        /// <returns>return true if validation of the page succeeds, false otherwise</returns>
        bool ValidatePage();

        /// <summary>
        /// return the page number for the next page at the time that you hand over control to the wizard.
        /// the wizard will handle getting to this page for you. 
        /// 
        /// return Wizard.NEXT_PAGE for complex page navigation based upon the current data provided by the user, 
        /// return Wizard.FINISH_PAGE if that last entry was input and you want to complete the wizard. 
        /// 
        /// </summary>
        int NextPageNumber();

        /// <summary>
        /// Called when the active page of the wizard is set to this page. 
        /// </summary>
        void PageActivated();
        
        /// <summary>
        /// Called when the active page of the wizard is set to some other page than this page. 
        /// </summary>
        void PageDeactivated();
    }
}
