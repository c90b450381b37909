/*
 * Edits the connection credentials of an existing database's server. SetDatabase copies UserName,
 * Password and WindowsAuthentication from the server's connection settings into dependency
 * properties, and GetUpdatedDatabase writes the current values back. DatabaseToEdit must be set,
 * through SetDatabase or the property, before GetUpdatedDatabase is called.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Models.Extensions;
using SQPlugin;

namespace SQLProviders.UI
{
    /// <summary>
    /// Interaction logic for EditDatabase.xaml
    /// </summary>
    public partial class EditDatabase : UserControl, IEditDatabase
    {

        // Using a DependencyProperty as the backing store for UserName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty UserNameProperty =
            DependencyProperty.Register("UserName", typeof(String), typeof(EditDatabase), new UIPropertyMetadata(null));

        // Using a DependencyProperty as the backing store for Password.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(String), typeof(EditDatabase), new UIPropertyMetadata(null));

        // Using a DependencyProperty as the backing store for WindowsAuthentication.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty WindowsAuthenticationProperty =
            DependencyProperty.Register("WindowsAuthentication", typeof(bool), typeof(EditDatabase), new UIPropertyMetadata(true));

        /// <summary>
        /// The database whose server connection is read and rewritten; null until assigned.
        /// </summary>
        private Models.Database m_Database;

        public EditDatabase()
        {
            InitializeComponent();
            // Setting the control as its own DataContext lets bindings in its markup resolve
            // against these dependency properties.
            DataContext = this;
        }

        #region IEditDatabase Members

        public string UserName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public bool WindowsAuthentication
        {
            get { return (bool)GetValue(WindowsAuthenticationProperty); }
            set { SetValue(WindowsAuthenticationProperty, value); }
        }

        public Models.Database DatabaseToEdit
        {
            get
            {
                return m_Database;
            }
            set
            {
                m_Database = value;
            }
        }

        /// <summary>
        /// Modifies the connection of the held database in place and returns that same object
        /// rather than a copy.
        /// </summary>
        public Models.Database GetUpdatedDatabase()
        {
            var connectionInfo = DatabaseToEdit.DatabaseServer.ServerConnection;
            // Existing entries are cleared first, so the connection ends up holding only the three
            // keys added below.
            connectionInfo.Clear();

            connectionInfo.Add("UserName", UserName);
            connectionInfo.Add("Password", Password);
            // The flag is stored as the string "True" or "False", which SetDatabase reads back
            // with GetBool.
            connectionInfo.Add("WindowsAuthentication", WindowsAuthentication.ToString());

            return DatabaseToEdit;
        }

        #endregion

        public void SetDatabase(Models.Database database)
        {
            DatabaseToEdit = database;
            // Missing keys give empty strings for the credentials, while WindowsAuthentication
            // falls back to true, the same as the property's registered default.
            UserName = DatabaseToEdit.DatabaseServer.ServerConnection.GetString("UserName", string.Empty);
            Password = DatabaseToEdit.DatabaseServer.ServerConnection.GetString("Password", string.Empty);
            WindowsAuthentication = DatabaseToEdit.DatabaseServer.ServerConnection.GetBool("WindowsAuthentication", true);
        }
    }
}
