using System;
using System.Windows;
using System.Windows.Controls;

namespace SuperQuery.UserControls.ToolBars
{
    public delegate void ToolBarOperationEventHandler(ToolBarButtons buttonPressed);

    /// <summary>
    /// Base of the query tab's toolbars: tells which button was pressed, and lets a toolbar set
    /// its buttons when Enabled changes.
    /// </summary>
    public class ToolBarBase : UserControl
    {
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(bool), typeof(ToolBarBase),
                new UIPropertyMetadata(true, (d, e) => ((ToolBarBase)d).EnabledChanged(d, EventArgs.Empty)));

        public event ToolBarOperationEventHandler ToolBarOperation;

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        protected virtual void EnabledChanged(object sender, EventArgs e)
        {
        }

        protected void OnToolBarOperation(ToolBarButtons buttonPressed)
        {
            if (ToolBarOperation != null)
            {
                ToolBarOperation(buttonPressed);
            }
        }
    }
}
