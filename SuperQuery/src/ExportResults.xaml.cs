/*
 * A WPF dialog that serves as the view for ExportResultsPresenter. The public constructor binds
 * the window to itself and hands itself and the databases to the presenter, which then reads and
 * writes the view's properties. ExportFile and AvailableDatabases live in dependency properties so
 * XAML bindings can see them. ExportStyle and ExportType have no storage of their own and are
 * translated to and from the checked state of the option buttons. Button handlers forward to the
 * presenter, and the presenter field is only assigned by the public constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Models;
using Presenters;
using Services;
using Views;

namespace SuperQuery
{
    /// <summary>
    /// Export Results View
    /// </summary>
    public partial class ExportResults : Window, IExportResultsView
    {
        #region Members
        private ExportResultsPresenter m_Presenter;
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Available DataBases Property
        /// </summary>
        static readonly DependencyProperty AvailableDatabasesProperty =
            DependencyProperty.Register(
                "AvailableDatabases",
                typeof(List<Database>),
                typeof(ExportResults),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Current Export File Property
        /// </summary>
        static readonly DependencyProperty ExportFileProperty =
            DependencyProperty.Register(
                "ExportFile",
                typeof(string),
                typeof(ExportResults),
                new UIPropertyMetadata(null));
        #endregion

        #region Constructors
        /// <summary>
        /// Create new instance of ExportResults passing in list of database containing results to be exported.
        /// </summary>
        /// <param name="dbListToExport">List of Database</param>
        public ExportResults(List<Database> dbListToExport) : this()
        {
            // The window is its own DataContext so XAML bindings resolve against its ExportFile
            // and AvailableDatabases dependency properties.
            DataContext = this;
            // Created after InitializeComponent has run through the chained constructor, so the
            // option buttons already exist when the presenter reads or sets ExportStyle or
            // ExportType.
            m_Presenter = new ExportResultsPresenter(this, dbListToExport);
        }

        /// <summary>
        /// Private constructor used by system
        /// </summary>
        private ExportResults()
        {
            // Builds the XAML controls, including the opt* buttons that the style and type
            // conversions read and write.
            InitializeComponent();
        }
        #endregion

        #region IExportResultsView Members

        public string ExportFile
        {
            get { return (string) GetValue(ExportFileProperty); }
            set { SetValue(ExportFileProperty, value); }
        }

        public QueryExportStyle ExportStyle
        {
            // Computed from the buttons on every read, so it always reflects the user's current
            // choice.
            get { return ConvertOptionButtonsToExportStyle(); }
            set { ConvertExportStyleToOptionButtons(value); }
        }

        public QueryExportType ExportType
        {
            get { return ConvertOptionButtonsToExportType(); }
            set { ConvertExportTypeToOptionButtons(value); }
        }

        public List<Database> AvailableDatabases
        {
            get { return (List<Database>) GetValue(AvailableDatabasesProperty); }
            set { SetValue(AvailableDatabasesProperty, value); }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Convert export style parameter to Option Buttons settings
        /// </summary>
        /// <param name="exportStyle"></param>
        private void ConvertExportStyleToOptionButtons(QueryExportStyle exportStyle)
        {
            // Values without their own case, including HeaderSeperateFileServerName, fall to the
            // default branch and check optSeperateFiles.
            switch (exportStyle)
            {
                case QueryExportStyle.HeaderSameFile:
                    optSameFileHeader.IsChecked = true;
                    break;
                case QueryExportStyle.NoHeaderSameFile:
                    optSameFileNoHeader.IsChecked = true;
                    break;
                case QueryExportStyle.HeaderSeperateFileDatabaseName:
                    optSeperateFilesDatabaseName.IsChecked = true;
                    break;
                default:
                    optSeperateFiles.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Convert Option Buttons to Export style value
        /// </summary>
        /// <returns></returns>
        private QueryExportStyle ConvertOptionButtonsToExportStyle()
        {
            // The starting value matches the setter's default branch, so a round trip holds:
            // setting HeaderSeperateFileServerName checks optSeperateFiles, and reading it back
            // finds none of the three tested buttons checked and returns
            // HeaderSeperateFileServerName.
            var retExportStyle = QueryExportStyle.HeaderSeperateFileServerName;

            // IsChecked is a nullable bool, so comparing with true treats both null and false as
            // unchecked.
            if (optSameFileHeader.IsChecked==true)
            {
                retExportStyle = QueryExportStyle.HeaderSameFile;
            }
            else if (optSameFileNoHeader.IsChecked == true)
            {
                retExportStyle = QueryExportStyle.NoHeaderSameFile;
            }
            else if (optSeperateFilesDatabaseName.IsChecked == true)
            {
                retExportStyle = QueryExportStyle.HeaderSeperateFileDatabaseName;
            }
            return retExportStyle;
        }

        /// <summary>
        /// Convert Export Type to Option buttons settings
        /// </summary>
        /// <param name="exportType"></param>
        private void ConvertExportTypeToOptionButtons(QueryExportType exportType)
        {
            // Every value other than Tab checks optCSV.
            if (exportType == QueryExportType.Tab)
            {
                optTab.IsChecked = true;
            }
            else
            {
                optCSV.IsChecked = true;
            }
        }

        /// <summary>
        /// Convert Option Buttons to Export Type setting
        /// </summary>
        /// <returns></returns>
        private QueryExportType ConvertOptionButtonsToExportType()
        {
            // Only optTab is tested, so CSV is returned whenever optTab is not checked, whatever
            // optCSV's state is.
            var exportType = QueryExportType.CSV;

            if (optTab.IsChecked == true)
            {
                exportType = QueryExportType.Tab;
            }

            return exportType;
        }
        #endregion

        #region Events
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.BrowseForExportFile();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnExportAndClose_Click(object sender, RoutedEventArgs e)
        {
            // The dialog closes only when ExportData reports true, so a failed or cancelled export
            // leaves it open with its settings intact.
            if (m_Presenter.ExportData())
            {
                Close();
            }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // The result is ignored, and the dialog stays open either way.
            m_Presenter.ExportData();
        }

        private void bntSelectAll_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.SelectAll();
        }

        private void btnSelectNone_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.SelectNone();
        }
        #endregion
    }
}
