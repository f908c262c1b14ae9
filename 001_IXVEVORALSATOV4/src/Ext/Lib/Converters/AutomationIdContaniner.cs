using System;
using System.Windows;
using System.Windows.Automation;
using IXVEVO.OneDriver.Log4NetLogger;

namespace IXVEVO.RALSATO.V4.Ext.Lib.Converters
{
    /// <summary>
    /// Writes the automation ids of the named elements of the open windows to the log, so UI
    /// automation scripts can be matched against a running dialog.
    /// </summary>
    public class AutomationIdContaniner
    {
        #region - Private member variables

        private static readonly Lazy<AutomationIdContaniner> _Instance = new Lazy<AutomationIdContaniner>(() => new AutomationIdContaniner());

        private Logger _Log = Logger.GetGeneralLogger();

        #endregion

        #region - public Property

        /// <summary>
        /// Get Singleton instance
        /// </summary>
        public static AutomationIdContaniner Instance
        {
            get { return _Instance.Value; }
        }

        #endregion

        #region - public method

        /// <summary>
        /// Logs "window.element : automation id" for every named element of the application's
        /// windows; an element without an automation id logs its name.
        /// </summary>
        public void Print()
        {
            Application app = Application.Current;
            if (app == null || !app.Dispatcher.CheckAccess())
            {
                return;
            }

            foreach (Window window in app.Windows)
            {
                PrintElement(window.GetType().Name, window);
            }
        }

        #endregion

        #region - private method

        private void PrintElement(string windowName, DependencyObject element)
        {
            FrameworkElement frameworkElement = element as FrameworkElement;
            if (frameworkElement != null && !string.IsNullOrEmpty(frameworkElement.Name))
            {
                string automationId = AutomationProperties.GetAutomationId(frameworkElement);
                _Log.D($"[AutomationId] {windowName}.{frameworkElement.Name} : {(string.IsNullOrEmpty(automationId) ? frameworkElement.Name : automationId)}");
            }

            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                DependencyObject childElement = child as DependencyObject;
                if (childElement != null)
                {
                    PrintElement(windowName, childElement);
                }
            }
        }

        #endregion
    }
}
