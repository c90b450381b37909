using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SQPlugin;

namespace SQLProviders.UI
{
    /// <summary>
    /// Interaction logic for ServerDetails.xaml
    /// </summary>
    public partial class ServerDetails : UserControl, IServerDetails
    {

        // Using a DependencyProperty as the backing store for ServerName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ServerNameProperty =
            DependencyProperty.Register("ServerName", typeof(string), typeof(ServerDetails), new UIPropertyMetadata(null));

        // Using a DependencyProperty as the backing store for UserName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty UserNameProperty =
            DependencyProperty.Register("UserName", typeof(String), typeof(ServerDetails), new UIPropertyMetadata(null));

        // Using a DependencyProperty as the backing store for Password.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(String), typeof(ServerDetails), new UIPropertyMetadata(null));

        // Using a DependencyProperty as the backing store for WindowsAuthentication.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty WindowsAuthenticationProperty =
            DependencyProperty.Register("WindowsAuthentication", typeof(bool), typeof(ServerDetails), new UIPropertyMetadata(true));

        public ServerDetails()
        {
            InitializeComponent();
            // The XAML bindings name this control's own properties, so it is its own data context.
            DataContext = this;
        }

        /// <summary>
        /// Builds a new server from the current field values on every call. The keys match those
        /// EditDatabase reads.
        /// </summary>
        public Models.Server GetServerDetails()
        {
            // A fresh dictionary per call, so Add never meets a key already present;
            // Dictionary.Add throws on duplicates.
            var connInfo = new Dictionary<string, string>();
            // UserName and Password stay null until set or typed, so null values can be stored.
            connInfo.Add("UserName", UserName);
            connInfo.Add("Password", Password);
            // bool.ToString stores "True" or "False".
            connInfo.Add("WindowsAuthentication", WindowsAuthentication.ToString());

            return new Models.Server(ServerName, ServerProvider.ServerID, connInfo);
        }

        public string ServerName
        {
            get { return (string)GetValue(ServerNameProperty); }
            set { SetValue(ServerNameProperty, value); }
        }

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

        /// <summary>
        /// Registered with default true, so a new panel starts with Windows sign-in checked.
        /// </summary>
        public bool WindowsAuthentication
        {
            get { return (bool)GetValue(WindowsAuthenticationProperty); }
            set { SetValue(WindowsAuthenticationProperty, value); }
        }
    }
}
