/*
 * Keeps an ordered list of configuration rows in RecordStack and saves it to a binary file in the
 * user's application data folder. Row 0 is a locked base row that LoadData builds and SaveData
 * skips. Users add rows, reorder them by dragging, delete them, or open one in a modal BRU window.
 * Clicks on a row arrive as routed events whose OriginalSource is that row, and ТекущаяЗапись
 * highlights it. SaveData writes the same field order that LoadData reads, after renaming the
 * previous file to .bak.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using BRU_Config.Controls;

using System.IO;

namespace BRU_Config.DataControls
{
    public partial class DataTable : UserControl
    {
        /// <summary>
        /// Drag state shared by the preview mouse handlers and sp_Drop: _isDown is set on press,
        /// and _isDragging once the pointer passes the system drag threshold.
        /// </summary>
        bool _isDown;
        bool _isDragging;
        Point _startPoint;
        UIElement _realDragSource;
        /// <summary>
        /// DoDragDrop runs on this detached element while the pressed row itself holds mouse
        /// capture.
        /// </summary>
        UIElement _dummyDragSource = new UIElement();

        /// <summary>
        /// Raised by AddButton_Click with the new row as source and handled by ОбрDoFocus, which
        /// the constructor subscribes.
        /// </summary>
        public static readonly RoutedEvent DoFocusEvent = EventManager.RegisterRoutedEvent("DoFocus", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DataTable));
        public event RoutedEventHandler DoFocus
        {
            add { AddHandler(DoFocusEvent, value); }
            remove { RemoveHandler(DoFocusEvent, value); }
        }


        /// <summary>
        /// The BRU window most recently opened by ConfigClicked; Closing forwards to it.
        /// </summary>
        BRU page1;

        public DataTable()
        {
            InitializeComponent();
            DoFocus += new RoutedEventHandler(ОбрDoFocus);
            
        }

        private One_record _ТекущаяЗапись;
        public One_record ТекущаяЗапись
        {
            get
            {
                return _ТекущаяЗапись;
            }
            // Clears the old row's border highlight (opacity 0) before lighting the new one
            // (opacity 1); null is allowed on either side and just skips that half.
            set
            {
                if (_ТекущаяЗапись != null)
                    ((SolidColorBrush)_ТекущаяЗапись.SelectBorder.BorderBrush).Opacity = 0;
                _ТекущаяЗапись = value;
                if (_ТекущаяЗапись != null)
                    ((SolidColorBrush)_ТекущаяЗапись.SelectBorder.BorderBrush).Opacity = 1;
            }
        }
        #region Вывод данных

        /// <summary>
        /// Per-user roaming folder that holds MainTable.bru and its .bak copy.
        /// </summary>
        public static string ПапкаДанных = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\WELVOVIO БРУ Конфигуратор\\";
        static string ПолноеИмяФайлаЗаписей = ПапкаДанных + "MainTable.bru";

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            One_record One = new One_record();
            One.ConfigClicked += new RoutedEventHandler(ConfigClicked);
            One.DeleteClicked += new RoutedEventHandler(DeleteClickedEvent);
            One.RecordClicked += new RoutedEventHandler(RecordClicked);
            // The row number is the child count before adding, so with the base row and two others
            // present the new row gets 3. The row is not saved until the next SaveData.
            One.НомерСтроки = this.RecordStack.Children.Count;
            this.RecordStack.Children.Add(One);
            One.BringIntoView();
            ReleEventArgs e1 = new ReleEventArgs(0, DataTable.DoFocusEvent, One);
            this.RaiseEvent(e1);
        }
        private void ОбрDoFocus(object sender, RoutedEventArgs e)
        {

            // Opens the comment editor and focuses its text box. A pool thread then waits 100 ms
            // and focuses again through Dispatcher.Invoke, since only the UI thread may touch the
            // control.
            One_record Новая = (One_record)e.OriginalSource;
            Новая.Focus();
            Новая.InEditComment();
            Новая.editComment.textBox.Focus();
            System.Threading.ThreadPool.QueueUserWorkItem(delegate(object a)
            {
                System.Threading.Thread.Sleep(100);
                Новая.editComment.textBox.Dispatcher.Invoke(new Action(delegate()
                {
                    Новая.editComment.textBox.Focus();
                }));
            });

        }

        void sp_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses on the empty panel itself never start a drag; the start point is measured
            // relative to RecordStack.
            if (e.Source == RecordStack)
                return;
            this._isDown = true;
            this._startPoint = e.GetPosition(RecordStack);
        }

        void sp_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this._isDown = false;
            this._isDragging = false;
            if (this._realDragSource != null)
                this._realDragSource.ReleaseMouseCapture();
        }
        void sp_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts once the pointer moves past the system minimum in either axis, and
            // DoDragDrop blocks until the drop ends. The dragged element travels under the
            // "UIElement" format.
            if (this._isDown)
                if ((this._isDragging == false) &&
                    ((Math.Abs(e.GetPosition(RecordStack).X - this._startPoint.X) >
                      SystemParameters.MinimumHorizontalDragDistance) ||
                     (Math.Abs(e.GetPosition(RecordStack).Y - this._startPoint.Y) >
                      SystemParameters.MinimumVerticalDragDistance)))
                {
                    this._isDragging = true;
                    this._realDragSource = e.Source as UIElement;
                    this._realDragSource.CaptureMouse();
                    DragDrop.DoDragDrop(
                        this._dummyDragSource,
                        new DataObject("UIElement", e.Source, true),
                        DragDropEffects.Move);
                }

        }
        void sp_DragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("UIElement"))
                return;
            e.Effects = DragDropEffects.Move;
        }
        void sp_Drop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("UIElement"))
                return;

            // A target that is not a direct child of RecordStack leaves index at -1 and nothing
            // moves. Remove then insert at the target's old index: in [B,A,C,D], dropping A on C
            // gives [B,C,A,D], while dropping D on C gives [B,A,D,C]. The new order is kept only
            // in memory until a save.
            UIElement target = e.Source as UIElement;
            int index = -1;
            int i = 0;
            foreach (UIElement n in RecordStack.Children)
                if (n.Equals(target))
                {
                    index = i;
                    break;
                }
                else
                    i++;

            if (index != -1)
            {
                RecordStack.Children.Remove(this._realDragSource);
                RecordStack.Children.Insert(index, this._realDragSource);
            }
            this._isDown = false;
            this._isDragging = false;
            this._realDragSource.ReleaseMouseCapture();
        }
        #endregion

        #region Import File
        void ConfigClicked(object sender, RoutedEventArgs e)
        {
            ТекущаяЗапись = (One_record)e.OriginalSource;

            bool Новая = false;
            // A row with no file id gets a fresh Guid and is saved at once, before the model
            // checks, so the id persists even when the window is not opened. Новая tells BRU the
            // file is new.
            if (ТекущаяЗапись.Идентиф_файла == Guid.Empty)
            {
                ТекущаяЗапись.Идентиф_файла = Guid.NewGuid();
                Новая = true;
                SaveData();
            }

            // Reads the visible text of the selected combo item; an empty entry stops here with a
            // warning.
            string Модель_WELVOVIO_ПК = (string)((ComboBoxItem)ТекущаяЗапись.comboBoxМодельПК.SelectedItem).Content;
            if (Модель_WELVOVIO_ПК == "")
            {
                MessageBox.Show("Укажите модель WELVOVIO ПК!", "Внимание", MessageBoxButton.OK, MessageBoxImage.Asterisk); return;
            }

            string Модель_WELVOVIO_БРУ = (string)((ComboBoxItem)ТекущаяЗапись.comboBoxМодельБРУ.SelectedItem).Content;
            if (Модель_WELVOVIO_БРУ == "")
            {
                MessageBox.Show("Укажите модель WELVOVIO БРУ!", "Внимание", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            page1 = new BRU(ТекущаяЗапись.Идентиф_файла, Новая, ТекущаяЗапись.Bloked, ТекущаяЗапись.Базовая);
            page1.МодельБРУ = Модель_WELVOVIO_БРУ;
            page1.МодельПК = Модель_WELVOVIO_ПК;

            //Размер страницы
            const double width = 1024;
            const double height = 768;

            page1.Width = width;
            page1.Height = height;
            page1.Title = "WELVOVIO БРУ Конфигуратор настройка:" + ТекущаяЗапись.Описание;
            page1.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // ShowDialog blocks until the configuration window closes.
            page1.ShowDialog();
        }
        private void Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            page1.OnClosing();
        }
        void DeleteClickedEvent(object sender, RoutedEventArgs e)
        {
            ТекущаяЗапись = (One_record)e.OriginalSource;
            // The base row is ignored silently, a locked row gets a warning, and the confirmation
            // dialog defaults to No; only then is the row removed and the list saved.
            if (ТекущаяЗапись.Базовая) return;
            if (ТекущаяЗапись.Bloked)
            {
                MessageBox.Show("Изменения заблокированы, щелкните по замку для разблокировки!", "Внимание!");
                return;
            }
            if (MessageBox.Show("Удалить настроку " + ТекущаяЗапись.Описание + "?", "Подтвердите", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No) return;
            RecordStack.Children.Remove(ТекущаяЗапись);
            SaveData();
        }
        #endregion

        /// <summary>
        /// Чтение данных
        /// </summary>
        public bool LoadData()
        {
            // Rebuilds the list from scratch. Row 0 is the factory base row: only ConfigClicked is
            // wired, and its delete and lock controls are disabled. With no file the method
            // returns false and only this row remains.
            this.RecordStack.Children.Clear();
            One_record One = new One_record();
            One.ConfigClicked += new RoutedEventHandler(ConfigClicked);
            One.НомерСтроки = 0;
            One.Описание = "Заводская конфигурация";
            One.Bloked = true;
            One.МодельПК = 1;
            One.МодельБРУ = 2;
            One.Базовая = true;
            One.del.IsEnabled = false;
            One.lock1.IsEnabled = false;
            this.RecordStack.Children.Add(One);

            if (!File.Exists(ПолноеИмяФайлаЗаписей))
                return false;

            FileStream fL = null;
            try
            {
                fL = new FileStream(ПолноеИмяФайлаЗаписей, FileMode.Open);
                BinaryReader br = new BinaryReader(fL);

                // Layout: header byte 15, version byte 0, an Int32 count, then for each row a
                // length-prefixed description, a lock flag, two model bytes and the file id as
                // text.
                byte key = br.ReadByte();
                if (key != 15)
                {
                    br.Close(); fL.Close();
                    MessageBox.Show("Ошибка формата файла конфигурации " + ПолноеИмяФайлаЗаписей, "Внимание!");
                    return false;
                }
                byte version = br.ReadByte();
                if (version != 0)
                {
                    br.Close(); fL.Close();
                    MessageBox.Show("Ошибка формата файла конфигурации (не та версия): " + ПолноеИмяФайлаЗаписей, "Внимание!");
                    return false;
                }

                int Количество = br.ReadInt32();
                // Прочитать  в цикле все строки настроек
                for (int i = 0; i < Количество; i++)
                {
                    One = new One_record();
                    One.ConfigClicked += new RoutedEventHandler(ConfigClicked);
                    One.DeleteClicked += new RoutedEventHandler(DeleteClickedEvent);
                    One.RecordClicked += new RoutedEventHandler(RecordClicked);
                    // Numbering starts at 1 because the base row holds 0.
                    One.НомерСтроки = i + 1;
                    One.Описание = br.ReadString();
                    One.Bloked = br.ReadBoolean();
                    One.МодельПК = br.ReadByte();
                    One.МодельБРУ = br.ReadByte();
                    Guid t;
                    // An unparsable id becomes Guid.Empty, which ConfigClicked treats as a new row
                    // and replaces.
                    Guid.TryParse(br.ReadString(), out t);
                    One.Идентиф_файла = t;
                    this.RecordStack.Children.Add(One);
                }
                br.Close(); fL.Close();
            }
            catch (Exception e)
            {
                // Rows read before the error stay in the list; the file is released for the next
                // save.
                if (fL != null) fL.Close();
                MessageBox.Show("Ошибка чтения файла конфигурации " + ПолноеИмяФайлаЗаписей + " " + e.Message, "Внимание!"); return false;
            }
            return true;
        }

        /// <summary>
        /// Сохранить данные
        /// </summary>
        public bool SaveData()
        {
            try
            {
                if (!Directory.Exists(ПапкаДанных))
                    Directory.CreateDirectory(ПапкаДанных);
            }
            catch (Exception e)
            {
                MessageBox.Show("Ошибка создания папки для данных " + ПапкаДанных + " " + e.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            try
            {
                // The previous file is renamed to .bak (any older .bak is deleted first) so that
                // CreateNew below can succeed. If writing then fails, the .bak keeps the previous
                // contents.
                if (File.Exists(ПолноеИмяФайлаЗаписей))
                {
                    if (File.Exists(ПолноеИмяФайлаЗаписей + ".bak"))
                        File.Delete(ПолноеИмяФайлаЗаписей + ".bak");

                    File.Move(ПолноеИмяФайлаЗаписей, ПолноеИмяФайлаЗаписей + ".bak");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Ошибка удаления старого файла конфигурации " + ПолноеИмяФайлаЗаписей + " " + e.Message, "Внимание!"); return false;
            }

            FileStream FL = null;
            try
            {

                //Создать новый файл
                FL = new FileStream(ПолноеИмяФайлаЗаписей, FileMode.CreateNew);
                BinaryWriter bw = new BinaryWriter(FL);
                bw.Write((byte)15);//  КЛЮЧ
                bw.Write((byte)0);// Версия

                // The count excludes exactly one row, matching the single base row that LoadData
                // adds and the loop skips.
                int КоличествоЗаписей = RecordStack.Children.Count - 1;
                bw.Write(КоличествоЗаписей);  // Запись кол-ва записей
                foreach (One_record t in RecordStack.Children)
                {
                    if (t.Базовая) continue;
                    bw.Write(t.Описание);
                    bw.Write(t.Bloked);
                    bw.Write((byte)t.МодельПК);
                    bw.Write((byte)t.МодельБРУ);
                    bw.Write(t.Идентиф_файла.ToString());
                }
                bw.Close();
                FL.Close();
            }
            catch (Exception e)
            {
                // Closing flushes what is left and can fail the same way; the file is released
                // either way.
                try { if (FL != null) FL.Close(); } catch { }
                MessageBox.Show("Ошибка записи файла конфигурации " + ПолноеИмяФайлаЗаписей + " " + e.Message, "Внимание!");
                return false;
            }

            return true;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Failures already produce their own message inside SaveData, so only success is
            // reported here.
            if (SaveData()) MessageBox.Show("Успешно сохранено в файл  " + ПолноеИмяФайлаЗаписей, "Сообщений!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        #region Получение размера
        public Size GetElementPixelSize(UIElement element)
        {
            Matrix _transformToDevice;

            // An element in a window uses that window's device transform; otherwise a temporary
            // HwndSource supplies one. An unmeasured element is measured with unlimited space
            // first.
            PresentationSource source = PresentationSource.FromVisual(element);
            if (source != null)
            {
                _transformToDevice = source.CompositionTarget.TransformToDevice;
            }
            else
            {
                using (var source2 = new System.Windows.Interop.HwndSource(new System.Windows.Interop.HwndSourceParameters()))
                {
                    _transformToDevice = source2.CompositionTarget.TransformToDevice;
                }
            }

            if (element.DesiredSize == new Size())
            {
                element.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            }

            // Converts device-independent units to pixels: with a 1.5 scale, 100×40 becomes
            // 150×60.
            return (Size)_transformToDevice.Transform((Vector)element.DesiredSize);
        }
        #endregion

        public void OnClosing()
        {
            // A failed save shows SaveData's own message and then this one.
            if (!SaveData())
                MessageBox.Show("Ошибка сохранения в файл  " + ПолноеИмяФайлаЗаписей, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        void RecordClicked(object sender, RoutedEventArgs e)
        {
            ТекущаяЗапись = (One_record)e.OriginalSource;
        }
    }
}
