using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using IXVEVO.OneDriver.Log4NetLogger;
using IXVEVO.OneDriver.MUILib;
using IXVEVO.RALSATO.V4.Ext.Lib.Converters;
using IXVEVO.RALSATO.V4.Ext.Lib.Interface;
using IXVEVO.RALSATO.V4.Ext.Lib.Interoper;
using IXVEVO.RALSATO.V4.Ext.Lib.Model;
using IXVEVO.RALSATO.V4.Ext.Lib.ViewModel;
using IXVEVO.UCDE.Shared;
using NMT.Wpf.Controls;

using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Border = System.Windows.Controls.Border;
using Image = System.Windows.Controls.Image;
using TextBlock = System.Windows.Controls.TextBlock;
using ToolTip = System.Windows.Controls.ToolTip;
using System.Windows.Media.Effects;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// Interaction logic for PrintConfirmationView.xaml
    /// </summary>
    public partial class PrintConfirmationView : Window
    {
        #region variables

        /// <summary>
        /// interposer between printerExtension.dcp and Lib
        /// </summary>
        internal PrinterExtensionInteroper _PrinterExtensionInteroper;

        /// <summary>
        /// Current device PT
        /// </summary>
        private XElement _CurrentDevicePT;

        private DestinationDeviceInfoArgument _DestinationResult = null;

        private DiscoveryArgument _DiscoveryArgument;

        /// <summary>
        /// Only ever configured, started and stopped in this class; Tick drives OnTimer, which
        /// clicks Print through the same path as the user.
        /// </summary>
        private readonly DispatcherTimer _6sTimer = new DispatcherTimer();

        /// <summary>
        /// ip address of printer
        /// </summary>
        internal string _IPAddress = string.Empty;

        /// <summary>
        /// will be used to identify whether private pickup value is changed or not on click optimize dialog
        /// </summary>
        private bool _InitialPrivatePickupValue;

        /// <summary>
        /// interoper with sidecarServiceHost
        /// </summary>
        internal UCDEInteroper _UCDEInteroper = new UCDEInteroper();

        private IXVEVO.OneDriver.Log4NetLogger.Logger _Log = IXVEVO.OneDriver.Log4NetLogger.Logger.GetGeneralLogger();

        /// <summary>
        /// if previously select printer and new selected printer is different
        /// </summary>
        private bool _IsDestinationChanged;

        /// <summary>
        /// flag to handle window maximize scenario when mouse moves while
        /// left button is down.
        /// </summary>
        private bool _IsMouseDown = false;

        /// <summary>
        /// to store UUID of selected printer.
        /// </summary>
        private string _UUID;

        #endregion variables

        #region constructor

        /// <summary>
        /// Throws ArgumentNullException when args is null; the printer extension interoper and uuid
        /// are stored as given and may be null or empty.
        /// </summary>
        public PrintConfirmationView(DiscoveryArgument args, PrinterExtensionInteroper printerExtensionInteroper, bool isDestinationChanged, string uuid)
        {
            InitializeComponent();

            _DiscoveryArgument = args ?? throw new ArgumentNullException(nameof(args));
            // The print ticket from the discovery argument is the working copy that the change and
            // print paths replace.
            _CurrentDevicePT = _DiscoveryArgument.InPTArg.XmlDocument;
            _IsDestinationChanged = isDestinationChanged;
            _UUID = uuid;
            // The work that may show, print or reopen destination selection waits for Loaded, so
            // the window's named parts exist by then.
            Loaded += OnLoaded;
            Closed += (s, e) => (DataContext as PrintConfirmationViewModel)?.StopMonitoringStatus();
            _PrinterExtensionInteroper = printerExtensionInteroper;

            MUIInteroper.Instance.InitializeMUIHelper();
            FlowDirection = MUIHelper.Instance.IsRightToLeft() ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            // The reading direction is fixed once here from the MUI helper, before the window is
            // shown.
            AutomationIdContaniner.Instance.Print();
        }

        #endregion constructor

        #region public property

        public DestinationDeviceInfoArgument DestinationResult { get { return _DestinationResult; } }

        #endregion public property

        #region private method

        /// <summary>
        /// this method make privatePickup value to windows printing dialog.
        /// </summary>
        /// <param name="isAlwaysPrinting"></param>
        internal void UpdateAlwaysPrintingUPBValue(bool isAlwaysPrinting)
        {
            _PrinterExtensionInteroper?.SetUPBConfirm(isAlwaysPrinting);
        }

        /// <summary>
        /// make this dialog as small frame which has opacity = 0.01
        /// </summary>
        private void HideThisDialog()
        {
            // Shrinks the window to 10 by 10 pixels at 1% opacity rather than hiding it, so it
            // stays open as the owner of any dialog shown while it is out of sight.
            Opacity = 0.01;
            Height = 0.01 * 1000;
            Width = 0.01 * 1000;
        }

        private bool IsRemotePrinter()
        {
            bool ret = false;
            // Only the first JobDestination option is read; a print ticket without one counts as
            // local.
            XElement arg_JobDestiation = _CurrentDevicePT.XPathSelectElement("//psf:Feature[@name='ns0000:JobDestination']/psf:Option", PrintSchemaNamespaceManager.Instance);
            // A remote printer is one whose job destination option name equals
            // ns0000:PushToClient, ignoring case.
            if (arg_JobDestiation != null && !string.IsNullOrEmpty(arg_JobDestiation.Attribute("name").Value.ToString())
                && string.Compare(arg_JobDestiation.Attribute("name").Value.ToString(), "ns0000:PushToClient", StringComparison.OrdinalIgnoreCase) == 0)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// open destination selection pane.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnChangeDestination(object sender, RoutedEventArgs e)
        {
            DestinationDeviceInfoArgument destinationDeviceInfoArgument = null;
            // The dialog stays shrunk while destination selection runs and is restored at the end
            // on every path, including after an exception.
            HideThisDialog();
            try
            {
                XElement envInfo = _DiscoveryArgument.Env_infoArg.XmlDocument;
                // A non-empty job id is swapped for a new GUID before each destination request; a
                // missing or empty one is left alone.
                if (!string.IsNullOrEmpty(envInfo.Element("JOB_ID")?.Value))
                {
                    envInfo.Element("JOB_ID").Value = Guid.NewGuid().ToString();
                }

                destinationDeviceInfoArgument = await _UCDEInteroper.GetDestinationFromAppSRV(_DiscoveryArgument);
                if (destinationDeviceInfoArgument.DialogResult)
                {
                    XElement pt = XElement.Parse(destinationDeviceInfoArgument.PT);
                    // The "always show" choice from the current view model wins; only without a
                    // view model is it read from the new print ticket.
                    var isAlwaysPrinting = (this.DataContext as PrintConfirmationViewModel)?.IsAlwaysDisplayChecked ?? PTModel.ParseAskDestConfirmAlways(pt);
                    UpdateAlwaysPrintingUPBValue(isAlwaysPrinting);
                    PTModel.SetAskDestConfirmAlways(pt, isAlwaysPrinting);
                    var attr_CDP_PrinterUUID = pt.XPathSelectElement(@"//psf:Property[@name='ns0000:UCDEProperties']/psf:Property[@name='ns0000:JobPrinterUUID']/psf:Value", PrintSchemaNamespaceManager.Instance);
                    // Throws when the new print ticket has no JobPrinterUUID value, before the
                    // current ticket is replaced; the catch below only logs it.
                    _UUID = attr_CDP_PrinterUUID.Value;
                    _CurrentDevicePT = pt;
                    _IsDestinationChanged = true;
                    _DestinationResult = destinationDeviceInfoArgument;
                    var viewModel = this.DataContext as PrintConfirmationViewModel;
                    if (viewModel != null)
                    {
                        // Status monitoring of the old printer stops before its view model is
                        // replaced, or both would keep monitoring.
                        viewModel.StopMonitoringStatus();
                    }
                    PTModel model = new PTModel(pt, _UUID);
                    var cvm = new PrintConfirmationViewModel();
                    this.DataContext = cvm;
                    cvm.SetModel(model);
                }
                else
                {
                    // If was just selected from the DP list, close this dialog
                    if (string.IsNullOrEmpty(_UUID))
                    {
                        Close();
                    }
                }
            }
            catch (Exception exc)
            {
                _Log.E(exc.Message);
            }

            // Runs after Close as well, which only restores size and opacity on the closed window.
            ShowThisDialog();
        }

        /// <summary>
        /// hide translucent background showing dim
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDialogClosed(object sender, EventArgs e)
        {
            ui_ContentFrame.Effect = null;
            ui_dialogBG.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// show translucent background showing dim
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDialogShowing(object sender, EventArgs e)
        {
            ui_ContentFrame.Effect = new BlurEffect() { Radius = 5 };
            ui_dialogBG.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// open Help content
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHelpHyperLinkClicked(object sender, RoutedEventArgs e)
        {
            var dialog = new HelpCotentDialog();
            dialog.Owner = this;
            dialog.Closed += OnDialogClosed;
            dialog.Activated += OnDialogShowing;
            dialog.ui_CheckShowAlways.IsChecked = ui_AlwaysDisplay.IsChecked;
            // The Always-display box is copied only when the help dialog returns true; cancelling
            // keeps the current choice.
            var ret = dialog.ShowDialog();
            if (ret == true)
            {
                ui_AlwaysDisplay.IsChecked = dialog.IsAlwaysDisplayChecked;
            }
        }

        /// <summary>
        /// make this window to have focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            NativeAPI.SetForegroundWindowForce(this);

            // Get the device DP name
            string deviceDPName = (string)_DiscoveryArgument.Env_infoArg.XmlDocument.Element("PRINTER_QUEUE") ?? "Quavilor Smart Printing";
            if (UCDEServiceMain.IsDestinationSelected(_CurrentDevicePT) == true)
            {
                XElement pt = _CurrentDevicePT;

                bool newEnvFromUPB = PTModel.GetNewEnvDestAutoSet(pt);
                // The auto-set flag is read from the print ticket before it is cleared in the
                // driver, so this job still sees it once.
                _PrinterExtensionInteroper?.SetNewEnvDestAutosetFromUPB(false);
                bool showPrintingTo = PTModel.GetShowPrintingTo(pt);
                
                PTModel model = new PTModel(pt, _UUID);

                // The dialog is shown when any of four reasons holds; otherwise the job prints at
                // once without user input.
                if (model.AlwaysDisplayChecked == true || showPrintingTo == true  || _IsDestinationChanged == true || newEnvFromUPB == true)
                {
                    ui_TitleBar.Text = deviceDPName;
                    ShowThisDialog();

                    // Must update the data context at the dispatcher prio so the accessibility comes through.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        var cvm = new PrintConfirmationViewModel();
                        this.DataContext = cvm;
                        cvm.SetModel(model);
                    });
                }
                else
                {
                    await Dispatcher.Invoke(async () =>
                    {
                        await Print();
                    });
                }
            }
            else
            {
                // Without a selected destination the dialog stays shrunk and destination selection
                // opens straight away.
                HideThisDialog();
                OnChangeDestination(null, null);
            }
        }

        /// <summary>
        /// expand popup for private pickup discription
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPPInfoIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ui_Popup.IsOpen = !ui_Popup.IsOpen;
        }

        /// <summary>
        /// call print method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnPrintButtonClicked(object sender, RoutedEventArgs e)
        {
            await Print(true);
        }

        /// <summary>
        /// start print job.
        /// </summary>
        private async Task Print(bool isDialogShown = false)
        {
            HideThisDialog();
            // Kept so a declined optimize prompt can restore the print ticket that was in use
            // before this attempt.
            var backupPT = _CurrentDevicePT;
            XElement updatedPT = _CurrentDevicePT;
            var pikcupUpdated = false;
            var ipUpdated = false;

            if (isDialogShown)
            {
                // Takes the view model's updated print ticket only when the model's IP address
                // differs from the current one and an updated ticket exists.
                if (this.DataContext is PrintConfirmationViewModel vm &&
                    vm.Model.IPAddress != PTModel.ParseIPAddress(_CurrentDevicePT) &&
                    vm.Model.UpdatedPTXml != null)
                {
                    _CurrentDevicePT = vm.Model.UpdatedPTXml;
                    backupPT = _CurrentDevicePT;
                    updatedPT= _CurrentDevicePT;
                    ipUpdated = true;
                }

                // if device available and device set private pickup
                if (ui_PPContainer.Visibility == Visibility.Visible && ui_PrivatePickupToggle.IsEnabled == true)
                {
                    try
                    {
                        var viewModel = this.DataContext as PrintConfirmationViewModel;
                        // The private pickup request is sent only when the toggle differs from the
                        // model's value, so an unchanged toggle costs no service call.
                        if (viewModel != null && viewModel.Model.PrivatePickupToggleChecked != viewModel.PrivatePickupToggleChecked)
                        {
                            var privatePickupResult = await _UCDEInteroper.SetPrivatePickup(_CurrentDevicePT, ui_PrivatePickupToggle.IsChecked == true);
                            updatedPT = _CurrentDevicePT = XElement.Parse(privatePickupResult[AppServiceCommandKey.PrivatePickup.PT]);
                            pikcupUpdated = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // On failure the job goes on with the print ticket as it was before the
                        // pickup change.
                        _Log.E("[PrintConfirmationView] SetPrivatePickup failed", e);
                        updatedPT = _CurrentDevicePT;
                    }
                }
            }

            // Dims the content while the optimize prompt or the result is pending; hidden again at
            // the end on both outcomes.
            ui_DialogBG.Visibility = Visibility.Visible;
            var ret = true;
            // if destination is changed and Remote printing scenario
            if (_IsDestinationChanged && IsRemotePrinter())
            {
                ret = await ShowOptimizeDialog();
            }

            if (ret)
            {
                if (_DestinationResult == null)
                {
                    // With no destination change, a "NoChange" result carries the final print
                    // ticket.
                    _DestinationResult = new DestinationDeviceInfoArgument("NoChange", true, false, updatedPT.ToString(), false);
                }
                else
                {
                    if(pikcupUpdated || ipUpdated)
                    {
                        // The result is rebuilt, not edited, so only its print ticket is swapped
                        // for the one with the new pickup setting or printer address.
                        _DestinationResult = new DestinationDeviceInfoArgument(_DestinationResult.Deviceinfo, _DestinationResult.DialogResult,
                            _DestinationResult.IsSaveCurrentValue, updatedPT.ToString(), _DestinationResult.IsUpdated);
                    }
                }

                // Setting DialogResult closes a window shown with ShowDialog.
                DialogResult = true;
            }
            else
            {
                _CurrentDevicePT = backupPT;
                ShowThisDialog();
            }

            // Runs whether or not the job printed, so the "always show" choice is saved even when
            // the user declines to optimize.
            var isAlwaysPrinting = (this.DataContext as PrintConfirmationViewModel)?.IsAlwaysDisplayChecked ?? PTModel.ParseAskDestConfirmAlways(updatedPT);
            UpdateAlwaysPrintingUPBValue(isAlwaysPrinting);
            ui_DialogBG.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// show optimize dialog for this job
        /// </summary>
        private async Task<bool> ShowOptimizeDialog()
        {
            bool isOptimizeDialogResult = true;
            Dictionary<string, string> optimizeResult = await _UCDEInteroper.IsOptimizationRequired(_UUID);
            // Throws KeyNotFoundException if the service reply lacks the role or optimize-required
            // keys.
            string userPermissionLevel = optimizeResult[AppServiceCommandKey.PrivatePickup.Role];

            if (optimizeResult[AppServiceCommandKey.PrivatePickup.IsOptimizeRequired].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase))
            {
                // Any role other than Owner, ignoring case, is treated as a tenant.
                bool isTenent = !userPermissionLevel.Equals("Owner", StringComparison.CurrentCultureIgnoreCase);
                var dialog = new OptimizeConsentDialogWindow() { Owner =
                    this, WindowStartupLocation = WindowStartupLocation.CenterOwner, IsTenent = isTenent };

                var res = dialog.ShowDialog();
                isOptimizeDialogResult = res == true;

                // if true that means succesfully optimized yes dialog.
                // so call Optimize only if he is not tenant.
                if (isOptimizeDialogResult &&
                    !isTenent)
                {
                    // Only an owner who agreed triggers optimization; a tenant's yes lets the job
                    // go on without it.
                    await _UCDEInteroper.SetOptimize(_UUID);
                }
            }

            return isOptimizeDialogResult;
        }

        /// <summary>
        /// press print button after timeout(6000 milisecond)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimer(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                OnPrintButtonClicked(null, null);
            });
        }

        /// <summary>
        /// close option rollup window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowClose(object sender, RoutedEventArgs e)
        {
            _6sTimer.Stop();
            Close();
        }

        private void OnWindowMaximize(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// minimize this dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWindowMinimize(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// after 6sec print button click automatically
        /// </summary>
        private void PrintAfter6Secs()
        {
            // Each call adds one more Tick handler, so calling it twice would print twice per
            // tick.
            _6sTimer.Interval = TimeSpan.FromSeconds(6);
            _6sTimer.Tick += OnTimer;
            _6sTimer.Start();

            var bar = (Border)PrintButton.Template.FindName("AnimationBorder", PrintButton);
            // The bar fills the 94-pixel Print button in 5 s, one second before the 6 s timer
            // fires.
            var widthAnimation = new DoubleAnimation() { From = 0, To = 94, Duration = new Duration(TimeSpan.FromMilliseconds(5000)) };
            bar.BeginAnimation(Border.WidthProperty, widthAnimation);
        }

        /// <summary>
        /// make this dialog visible
        /// </summary>
        private void ShowThisDialog()
        {
            Opacity = 1.0;
            Height = 1.0 * 500;
            Width = 1.0 * 500;
        }

        /// <summary>
        /// allow user to move this window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _IsMouseDown = true;
            DragMove();
        }

        private void TitleBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _IsMouseDown = false;
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging a maximized window first restores it to normal size, and only once per
            // press.
            if (_IsMouseDown && (this.WindowState == WindowState.Maximized))
            {
                _IsMouseDown = false;
                this.WindowState = WindowState.Normal;
            }
        }

        #endregion private method
    }
}
