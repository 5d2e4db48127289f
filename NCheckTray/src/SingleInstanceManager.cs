/*
 * Keeps the tray application to one running copy by hosting the WPF App inside the Visual Basic
 * single-instance framework. OnStartup builds and runs the App on the first launch and stores it;
 * a later launch is routed to OnStartupNextInstance in the first process, which brings the stored
 * App's main window forward.
 */
using Module.Utility;
using Module.Utility.Util;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace NCheckTray
{
    public class SingleInstanceManager : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public SingleInstanceManager()
        {
            IsSingleInstance = true;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {
            try
            {
                application = new App();
                application.InitializeComponent();
                application.Run();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Error On SingleInstance Application");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
            // False tells the base class not to start its own Windows Forms loop; the WPF Run
            // above has already blocked until the App shut down.
            return false;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        protected override void OnStartupNextInstance(Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs eventArgs)
        {
            try
            {
                base.OnStartupNextInstance(eventArgs);
                application.Activate();
            }
            catch (Exception ex)
            {
                NLogger.GetLogger(ModuleName.TrayApplication).LogInfoMessage("Error occured while sending StartupNextInstance event");
                NLogger.GetLogger(ModuleName.TrayApplication).LogException(ex);
            }
        }

        private App application;
    }
}
