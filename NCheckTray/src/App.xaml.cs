using Module.Utility;
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Windows;

namespace NCheckTray
{
    public class App : Application, System.Windows.Markup.IComponentConnector
    {
        private bool _contentLoaded;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Activate()
        {
            MainWindow.Activate();
        }


        /// <summary>
        /// InitializeComponent
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            StartupUri = new System.Uri("DummyForm.xaml", System.UriKind.Relative);
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/NCheckTray;component/app.xaml", System.UriKind.Relative);
             
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Connect
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        [GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            _contentLoaded = true;
        }
    }
}
