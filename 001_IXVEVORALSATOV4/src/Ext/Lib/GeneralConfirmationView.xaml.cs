/*
 * Shows a yes/no confirmation window whose message comes from the constructor and whose button
 * labels come from the localized string resources. The strings are stored in fields and copied
 * onto the controls in OnLoaded. The two buttons close the dialog with DialogResult true or false,
 * and the title bar handlers let the user drag the window and restore it from maximized.
 */
using IXVEVO.OneDriver.MUILib;
using ELROTOR.OneDriver.ClientInterfaceExtLib;
using System;
using System.Windows;
using System.Windows.Input;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// GeneralConfirmationView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class GeneralConfirmationView : Window
    {
        #region Private member variable
       
        private string _Message;
        private string _PrimaryButtonContent;
        private string _SecondaryButtonContent;

        private bool _IsMouseDown;
        #endregion

        #region Constructor 
        /// <summary>
        /// Leaves the message empty. Here MUI is initialized after InitializeComponent, while the
        /// other constructor does it before; in both, the strings reach the controls only in
        /// OnLoaded.
        /// </summary>
        public GeneralConfirmationView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(OnLoaded);

            MUIInteroper.Instance.InitializeMUIHelper();
            _Message = "";
            _PrimaryButtonContent = MUIHelper.Instance.GetString("YES");
            _SecondaryButtonContent = MUIHelper.Instance.GetString("NO");

            // Mirrors the layout when the current resource language reads right to left.
            this.FlowDirection = MUIHelper.Instance.IsRightToLeft() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        public GeneralConfirmationView(string message)
        {
            _Message = message;
            MUIInteroper.Instance.InitializeMUIHelper();
            _PrimaryButtonContent = MUIHelper.Instance.GetString("YES");
            _SecondaryButtonContent = MUIHelper.Instance.GetString("NO");

            InitializeComponent();
            this.Loaded += new RoutedEventHandler(OnLoaded);

            this.FlowDirection = MUIHelper.Instance.IsRightToLeft() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }
        #endregion

        #region EventHandler
        private void OnPrimaryButton(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, and ShowDialog then
            // returns this value.
            this.DialogResult = true;
        }

        private void OnSecondaryButton(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.MessageTextBlock.Text = _Message;
            this.PrimaryButton.Content = _PrimaryButtonContent;
            this.SecondaryButton.Content = _SecondaryButtonContent;
        }

        #region window to resize to maximized screen

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _IsMouseDown = true;
            DragMove();
        }

        private void TitleBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _IsMouseDown = false;
        }

        /// <summary>
        /// Dragging the title bar of a maximized window restores it to normal size; the flag is
        /// cleared first, so this happens once per press.
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (_IsMouseDown && this.WindowState == WindowState.Maximized)
            {
                _IsMouseDown = false;
                this.WindowState = WindowState.Normal;
            }
        }

        #endregion

        private void OnWindowClose(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
