#pragma warning disable 1591

namespace BRU_Config {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        
        private BRU_Config.MainControls.MainTable ТаблицаЗаписей;
        
        private double _windowHeight;
        
        private double _windowWidth;
        
        private double _windowTop;
        
        private double _windowLeft;
        
        private bool НадоМенять;
        
        internal BRU_Config.MainWindow Window;
        
        internal BRU_Config.MainControls.MainTable mainTable;
        
        private bool _contentLoaded;
        
        public MainWindow() {
            InitializeComponent();
        }
        
        /// <summary>
        /// Ограничивает размеры окна размерами виртуального экрана
        /// </summary>
        public void SizeToFit() {
            if (_windowHeight > System.Windows.SystemParameters.VirtualScreenHeight) {
                _windowHeight = System.Windows.SystemParameters.VirtualScreenHeight;
                НадоМенять = true;
            }
            if (_windowWidth > System.Windows.SystemParameters.VirtualScreenWidth) {
                _windowWidth = System.Windows.SystemParameters.VirtualScreenWidth;
                НадоМенять = true;
            }
        }
        
        /// <summary>
        /// Сдвигает окно так, чтобы оно целиком было видно на экране
        /// </summary>
        public void MoveIntoView() {
            // The virtual screen starts left of or above zero when a monitor lies there.
            if (_windowTop + _windowHeight > System.Windows.SystemParameters.VirtualScreenTop + System.Windows.SystemParameters.VirtualScreenHeight) {
                _windowTop = System.Windows.SystemParameters.VirtualScreenTop + System.Windows.SystemParameters.VirtualScreenHeight - _windowHeight;
                НадоМенять = true;
            }
            if (_windowLeft + _windowWidth > System.Windows.SystemParameters.VirtualScreenLeft + System.Windows.SystemParameters.VirtualScreenWidth) {
                _windowLeft = System.Windows.SystemParameters.VirtualScreenLeft + System.Windows.SystemParameters.VirtualScreenWidth - _windowWidth;
                НадоМенять = true;
            }
            if (_windowTop < System.Windows.SystemParameters.VirtualScreenTop) {
                _windowTop = System.Windows.SystemParameters.VirtualScreenTop;
                НадоМенять = true;
            }
            if (_windowLeft < System.Windows.SystemParameters.VirtualScreenLeft) {
                _windowLeft = System.Windows.SystemParameters.VirtualScreenLeft;
                НадоМенять = true;
            }
        }
        
        void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
            _windowHeight = this.Height;
            _windowWidth = this.Width;
            _windowTop = Top;
            _windowLeft = Left;
            НадоМенять = false;
            SizeToFit();
            MoveIntoView();
            if (НадоМенять) {
                SizeToContent = System.Windows.SizeToContent.Manual;
                this.Height = _windowHeight;
                this.Width = _windowWidth;
                Top = _windowTop;
                Left = _windowLeft;
            }
        }
        
        void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            ТаблицаЗаписей = mainTable;
            ТаблицаЗаписей.dataTable.LoadData();
            System.Windows.ResourceDictionary словарь = new System.Windows.ResourceDictionary();
            словарь.Source = new System.Uri("/Resources/ReleComments.xaml", System.UriKind.Relative);
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(словарь);
        }
        
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            mainTable.OnClosing();
        }
        
        void mainTable_ScaleSlider_ValueChanged(object sender, System.Windows.RoutedEventArgs e) {
            if (SizeToContent != System.Windows.SizeToContent.WidthAndHeight) {
                _windowHeight = this.Height;
                _windowWidth = this.Width;
                _windowTop = Top;
                _windowLeft = Left;
                if (_windowTop + mainTable.ActualHeight < System.Windows.SystemParameters.VirtualScreenTop + System.Windows.SystemParameters.VirtualScreenHeight
                    && _windowLeft + mainTable.ActualWidth < System.Windows.SystemParameters.VirtualScreenLeft + System.Windows.SystemParameters.VirtualScreenWidth) {
                    SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                }
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Welreren;component/mainwindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\MainWindow.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.Window = ((BRU_Config.MainWindow)(target));
            
            #line 8 "..\..\MainWindow.xaml"
            this.Window.SizeChanged += new System.Windows.SizeChangedEventHandler(this.Window_SizeChanged);
            
            #line default
            #line hidden
            
            #line 9 "..\..\MainWindow.xaml"
            this.Window.Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            
            #line default
            #line hidden
            
            #line 10 "..\..\MainWindow.xaml"
            this.Window.Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
            
            #line default
            #line hidden
            return;
            case 2:
            this.mainTable = ((BRU_Config.MainControls.MainTable)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
