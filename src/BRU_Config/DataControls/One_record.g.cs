#pragma warning disable 1591

namespace BRU_Config.DataControls {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public class One_record : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        public System.Guid Идентиф_файла;
        
        public bool Базовая;
        
        public static readonly System.Windows.RoutedEvent ConfigClickedEvent = System.Windows.EventManager.RegisterRoutedEvent("ConfigClicked", System.Windows.RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(One_record));
        
        public static readonly System.Windows.RoutedEvent RecordClickedEvent = System.Windows.EventManager.RegisterRoutedEvent("RecordClicked", System.Windows.RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(One_record));
        
        public static readonly System.Windows.RoutedEvent LockClickedEvent = System.Windows.EventManager.RegisterRoutedEvent("LockClicked", System.Windows.RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(One_record));
        
        public static readonly System.Windows.RoutedEvent DeleteClickedEvent = System.Windows.EventManager.RegisterRoutedEvent("DeleteClicked", System.Windows.RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(One_record));
        
        private bool _Bloked;
        
        public bool ВРежимеРедактирования;
        
        private string _Описание = "";
        
        private int _НомерСтроки;
        
        private int IndexВыбранногоПК;
        
        private bool БлокироватьПовторноеСрабатывание;
        
        private int IndexВыбранногоБРУ;
        
        internal System.Windows.Controls.Border border1;
        
        internal System.Windows.Controls.Label NN;
        
        internal System.Windows.Controls.Border SelectBorder;
        
        internal System.Windows.Shapes.Rectangle Commen;
        
        internal BRU_Config.Controls.EditComment editComment;
        
        internal System.Windows.Controls.Label LCommen;
        
        internal System.Windows.Controls.Button config;
        
        internal System.Windows.Controls.Button lock1;
        
        internal System.Windows.Controls.Image ImageLock;
        
        internal System.Windows.Controls.ComboBox comboBoxМодельПК;
        
        internal System.Windows.Controls.ComboBox comboBoxМодельБРУ;
        
        internal System.Windows.Controls.Button del;
        
        private bool _contentLoaded;

        /// <summary>
        /// Событие по  нажатию  на кнопку "Конфигруация"
        /// </summary>
        public event System.Windows.RoutedEventHandler ConfigClicked {
            add {
                this.AddHandler(ConfigClickedEvent, value);
            }
            remove {
                this.RemoveHandler(ConfigClickedEvent, value);
            }
        }

        /// <summary>
        /// Событие по щелчку на записи
        /// </summary>
        public event System.Windows.RoutedEventHandler RecordClicked {
            add {
                this.AddHandler(RecordClickedEvent, value);
            }
            remove {
                this.RemoveHandler(RecordClickedEvent, value);
            }
        }

        /// <summary>
        /// Событие на нажатие  кнопки конфигурации
        /// </summary>
        void config_Click(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
            System.Windows.RoutedEventArgs newEventArgs=new BRU_Config.Controls.ReleEventArgs(0,ConfigClickedEvent,this);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Событие по  нажатию  на замок
        /// </summary>
        public event System.Windows.RoutedEventHandler LockClicked {
            add {
                this.AddHandler(LockClickedEvent, value);
            }
            remove {
                this.RemoveHandler(LockClickedEvent, value);
            }
        }

        void lock_Click(object sender, System.Windows.RoutedEventArgs e) {
            // для базовой записи эта процедура запрещена:
            if (Базовая) return;
            if (Идентиф_файла==Guid.Empty)
            {
                System.Windows.MessageBox.Show("Файл конфигурации еще не  создан, блокировать нельзя", "Внимание!",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return;
            }
            string ИмяФайла = DataTable.ПапкаДанных + Идентиф_файла.ToString() + ".bru";
            if (!File.Exists(ИмяФайла))
            {
                System.Windows.MessageBox.Show("Файл конфигурации еще не  создан, блокировать нельзя", "Внимание!",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return;
            }
            Bloked = !Bloked;
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
            System.Windows.RoutedEventArgs newEventArgs=new BRU_Config.Controls.ReleEventArgs(0,LockClickedEvent,this);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Признак блокированной записи
        /// </summary>
        public bool Bloked {
            get {
                return _Bloked;
            }
            set {
                _Bloked = value;
                if (_Bloked) {
                    ImageLock.Source = BRU_Config.Controls.Razdel.ЗамокЗакрыт;
                    comboBoxМодельПК.IsEnabled = false;
                    comboBoxМодельБРУ.IsEnabled = false;
                } else {
                    ImageLock.Source = BRU_Config.Controls.Razdel.ЗамокОткрыт;
                    comboBoxМодельПК.IsEnabled = true;
                    comboBoxМодельБРУ.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Событие по  нажатию  на кнопку "Удалить"
        /// </summary>
        public event System.Windows.RoutedEventHandler DeleteClicked {
            add {
                this.AddHandler(DeleteClickedEvent, value);
            }
            remove {
                this.RemoveHandler(DeleteClickedEvent, value);
            }
        }

        void del_Click(object sender, System.Windows.RoutedEventArgs e) {
            // для базовой записи эта процедура запрещена:
            if (Базовая) return;
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
            System.Windows.RoutedEventArgs newEventArgs=new BRU_Config.Controls.ReleEventArgs(0,DeleteClickedEvent,this);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Комментарий, не фактический, а как он внешне выглядит
        /// </summary>
        public string Описание {
            get {
                return _Описание;
            }
            set {
                _Описание = value;
                LCommen.Content = _Описание;
            }
        }

        /// <summary>
        /// Возвращает или задает модель ПК (Index в comboBox'e)...
        /// </summary>
        public int МодельПК {
            get {
                return comboBoxМодельПК.Items.IndexOf(comboBoxМодельПК.SelectedItem);
            }
            set {
                comboBoxМодельПК.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Возвращает или задает модель БРУ (Index в comboBox'e)...
        /// </summary>
        public int МодельБРУ {
            get {
                return comboBoxМодельБРУ.Items.IndexOf(comboBoxМодельБРУ.SelectedItem);
            }
            set {
                comboBoxМодельБРУ.SelectedIndex = value;
            }
        }

        public One_record() {
            InitializeComponent();
            // Привязка событий:
            editComment.DoneEdit += DoneEdit;
            // Режим редактирования - поначалу выключен:
            ВРежимеРедактирования = false;
            // надо отключить выбор этой записи (так как сна только создана):
            ((System.Windows.Media.SolidColorBrush)SelectBorder.BorderBrush).Opacity = 0;
            Базовая = false;
        }

        /// <summary>
        /// Завершение редактирования комментария
        /// </summary>
        void DoneEdit(object sender, System.Windows.RoutedEventArgs e) {
            // Если не режим редактирования - то этот метод ничего не делает
            if (!ВРежимеРедактирования) return;
            editComment.Visibility = System.Windows.Visibility.Hidden;
            if (editComment.Текст != "" && editComment.Текст != null) {
                int длина = editComment.Текст.Length;
                if (длина > 100) длина = 100;
                Описание = editComment.Текст.Substring(0, длина);
            } else Описание = "";
            ВРежимеРедактирования = false;
        }

        void Commen_MouseUp_1(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
            InEditComment();
        }

        void LCommen_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
            InEditComment();
        }

        /// <summary>
        /// Переход в режим редактирования комментария
        /// </summary>
        public void InEditComment() {
            // для базовой записи эта процедура запрещена:
            if (Базовая) return;
            if (Bloked)
            {
                System.Windows.MessageBox.Show("Запись заблокирована, щелкните по замку для разблокировки", "Внимание!");
                return;
            }
            editComment.Visibility = System.Windows.Visibility.Visible;
            editComment.grid1.ColumnDefinitions[0].MinWidth = 0;
            editComment.grid1.ColumnDefinitions[0].Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
            editComment.Текст = Описание;
            editComment.textBox.Focus();
            LCommen.Content = "";
            ВРежимеРедактирования = true;
        }

        void editComment_LostFocus(object sender, System.Windows.RoutedEventArgs e) {
            DoneEdit(sender, e);
        }

        /// <summary>
        /// Номер строки на форме (начиная с 1)
        /// </summary>
        public int НомерСтроки {
            get {
                return _НомерСтроки;
            }
            set {
                _НомерСтроки = value;
                NN.Content = _НомерСтроки.ToString();
            }
        }

        void border1_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
        }

        void comboBoxМодельПК_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
        }

        void comboBoxМодельБРУ_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
        }

        void Commen_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
        }

        void config_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
        }

        void lock_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
        }

        void comboBoxМодельПК_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            IndexВыбранногоПК = comboBoxМодельПК.SelectedIndex;
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
        }

        void comboBoxМодельПК_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (БлокироватьПовторноеСрабатывание)
            {
                this.БлокироватьПовторноеСрабатывание = false;
                return;
            }
            int index_ = IndexВыбранногоПК;
            if (index_ < 0 || index_ == comboBoxМодельПК.SelectedIndex || Идентиф_файла==Guid.Empty) return;
            string ИмяФайла = DataTable.ПапкаДанных + Идентиф_файла.ToString() + ".bru";
            if (!File.Exists(ИмяФайла)) return;
            System.Windows.MessageBox.Show("Файл конфигурации уже создан, модель менять нельзя", "Внимание!",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            БлокироватьПовторноеСрабатывание = true;
            comboBoxМодельПК.SelectedIndex = index_;
        }

        void comboBoxМодельБРУ_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            IndexВыбранногоБРУ = comboBoxМодельБРУ.SelectedIndex;
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
        }

        void comboBoxМодельБРУ_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (БлокироватьПовторноеСрабатывание)
            {
                this.БлокироватьПовторноеСрабатывание = false;
                return;
            }
            int index_ = IndexВыбранногоБРУ;
            if (index_ < 0 || index_ == comboBoxМодельБРУ.SelectedIndex || Идентиф_файла == Guid.Empty) return;
            string ИмяФайла = DataTable.ПапкаДанных + Идентиф_файла.ToString() + ".bru";
            if (!File.Exists(ИмяФайла)) return;
            System.Windows.MessageBox.Show("Файл конфигурации уже создан, модель менять нельзя", "Внимание!",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            БлокироватьПовторноеСрабатывание = true;
            comboBoxМодельБРУ.SelectedIndex = index_;
        }

        void del_GotFocus(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.RoutedEventArgs RecordClicked = new BRU_Config.Controls.ReleEventArgs(0, RecordClickedEvent, this);
            RaiseEvent(RecordClicked);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Welreren;component/datacontrols/one_record.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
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
            this.border1 = ((System.Windows.Controls.Border)(target));
            
            #line 210 "..\..\..\DataControls\One_record.xaml"
            this.border1.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.border1_MouseDown);
            
            #line default
            #line hidden
            return;
            case 2:
            this.NN = ((System.Windows.Controls.Label)(target));
            return;
            case 3:
            this.SelectBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 4:
            this.Commen = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 220 "..\..\..\DataControls\One_record.xaml"
            this.Commen.GotFocus += new System.Windows.RoutedEventHandler(this.Commen_GotFocus);
            
            #line default
            #line hidden
            
            #line 221 "..\..\..\DataControls\One_record.xaml"
            this.Commen.MouseUp += new System.Windows.Input.MouseButtonEventHandler(this.Commen_MouseUp_1);
            
            #line default
            #line hidden
            return;
            case 5:
            this.editComment = ((BRU_Config.Controls.EditComment)(target));
            return;
            case 6:
            this.LCommen = ((System.Windows.Controls.Label)(target));
            
            #line 228 "..\..\..\DataControls\One_record.xaml"
            this.LCommen.MouseUp += new System.Windows.Input.MouseButtonEventHandler(this.LCommen_MouseUp);
            
            #line default
            #line hidden
            return;
            case 7:
            this.config = ((System.Windows.Controls.Button)(target));
            
            #line 236 "..\..\..\DataControls\One_record.xaml"
            this.config.Click += new System.Windows.RoutedEventHandler(this.config_Click);
            
            #line default
            #line hidden
            
            #line 236 "..\..\..\DataControls\One_record.xaml"
            this.config.GotFocus += new System.Windows.RoutedEventHandler(this.config_GotFocus);
            
            #line default
            #line hidden
            return;
            case 8:
            this.lock1 = ((System.Windows.Controls.Button)(target));
            
            #line 263 "..\..\..\DataControls\One_record.xaml"
            this.lock1.Click += new System.Windows.RoutedEventHandler(this.lock_Click);
            
            #line default
            #line hidden
            
            #line 263 "..\..\..\DataControls\One_record.xaml"
            this.lock1.GotFocus += new System.Windows.RoutedEventHandler(this.lock_GotFocus);
            
            #line default
            #line hidden
            return;
            case 9:
            this.ImageLock = ((System.Windows.Controls.Image)(target));
            return;
            case 10:
            this.comboBoxМодельПК = ((System.Windows.Controls.ComboBox)(target));
            
            #line 267 "..\..\..\DataControls\One_record.xaml"
            this.comboBoxМодельПК.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.comboBoxМодельПК_MouseDown);
            
            #line default
            #line hidden
            
            #line 267 "..\..\..\DataControls\One_record.xaml"
            this.comboBoxМодельПК.GotFocus += new System.Windows.RoutedEventHandler(this.comboBoxМодельПК_GotFocus);
            
            #line default
            #line hidden
            
            #line 267 "..\..\..\DataControls\One_record.xaml"
            this.comboBoxМодельПК.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.comboBoxМодельПК_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 11:
            this.comboBoxМодельБРУ = ((System.Windows.Controls.ComboBox)(target));
            
            #line 270 "..\..\..\DataControls\One_record.xaml"
            this.comboBoxМодельБРУ.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.comboBoxМодельБРУ_MouseDown);
            
            #line default
            #line hidden
            
            #line 270 "..\..\..\DataControls\One_record.xaml"
            this.comboBoxМодельБРУ.GotFocus += new System.Windows.RoutedEventHandler(this.comboBoxМодельБРУ_GotFocus);
            
            #line default
            #line hidden
            
            #line 270 "..\..\..\DataControls\One_record.xaml"
            this.comboBoxМодельБРУ.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.comboBoxМодельБРУ_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 12:
            this.del = ((System.Windows.Controls.Button)(target));
            
            #line 274 "..\..\..\DataControls\One_record.xaml"
            this.del.Click += new System.Windows.RoutedEventHandler(this.del_Click);
            
            #line default
            #line hidden
            
            #line 274 "..\..\..\DataControls\One_record.xaml"
            this.del.GotFocus += new System.Windows.RoutedEventHandler(this.del_GotFocus);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
