namespace BRU_Config.Dialogs {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// Loading
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public class Loading : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        private const int GWL_STYLE = -16;
        
        private const int WS_SYSMENU = 524288;
        
        private bool Повторять;
        
        private System.Windows.Media.Animation.DoubleAnimation progressBarAnimation;
        
        internal System.Windows.Controls.ProgressBar myProgressBar;
        
        private bool _contentLoaded;
        
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(System.IntPtr hWnd, int nIndex);
        
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, int dwNewLong);
        
        public Loading() {
            this.InitializeComponent();
        }
        
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            System.IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            int windowLong = GetWindowLong(handle, GWL_STYLE);
            SetWindowLong(handle, GWL_STYLE, (windowLong & ~WS_SYSMENU));
            this.myProgressBar.Minimum = 0;
            this.myProgressBar.Maximum = 5;
            this.myProgressBar.Value = 0;
            this.progressBarAnimation = new System.Windows.Media.Animation.DoubleAnimation();
            this.progressBarAnimation.From = 0;
            this.progressBarAnimation.To = 5;
            this.progressBarAnimation.Duration = new System.Windows.Duration(System.TimeSpan.FromSeconds(5));
            this.progressBarAnimation.AutoReverse = false;
            this.progressBarAnimation.Completed += new System.EventHandler(this.progressBarCompleted);
            this.Повторять = true;
            this.myProgressBar.BeginAnimation(System.Windows.Controls.Primitives.RangeBase.ValueProperty, this.progressBarAnimation);
        }
        
        private void progressBarCompleted(object sender, System.EventArgs e) {
            if (!this.Повторять) {
                return;
            }
            this.myProgressBar.Minimum = 0;
            this.myProgressBar.Maximum = 5;
            this.myProgressBar.Value = 0;
            this.progressBarAnimation = new System.Windows.Media.Animation.DoubleAnimation();
            this.progressBarAnimation.From = 0;
            this.progressBarAnimation.To = 5;
            this.progressBarAnimation.Duration = new System.Windows.Duration(System.TimeSpan.FromSeconds(5));
            this.progressBarAnimation.AutoReverse = false;
            this.progressBarAnimation.Completed += new System.EventHandler(this.progressBarCompleted);
            this.myProgressBar.BeginAnimation(System.Windows.Controls.Primitives.RangeBase.ValueProperty, this.progressBarAnimation);
        }
        
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            this.Повторять = false;
            this.myProgressBar.BeginAnimation(System.Windows.Controls.Primitives.RangeBase.ValueProperty, null);
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Welreren;component/dialogs/loading.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Dialogs\Loading.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            ((Loading)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);

            #line 7 "..\..\..\Dialogs\Loading.xaml"
            ((Loading)(target)).Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);

            #line default
            #line hidden
            return;
            case 2:
            this.myProgressBar = ((System.Windows.Controls.ProgressBar)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
