/*
 * Edits a configuration that spreads numbered loops (ШС) over 24 sections (Razdel) and gives each
 * section relays with delays. The configuration is kept in WPF child collections: SHS holds loops
 * not yet assigned and razdelStack1.ZONES holds the sections. Page_Loaded starts from the factory
 * preset, from the .bru file named by the Guid, or from an empty default layout. SaveData and
 * LoadData write and read that file in one fixed field order, ЗагрузкаИзПрибора rebuilds the
 * collections from a device over a serial port, and buttonПрограмм_Click turns them into maps for
 * the DeviceProgramm dialog. While a simulation runs, БлокироватьВсеДействия stops most handlers
 * and stops the window closing.
 */
namespace BRU_Config {
    using BRU_Config.Common;
    using BRU_Config.DataControls;
    using BRU_Config.Controls;
    using BRU_Config.Dialogs;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.IO.Ports;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    
    
    public partial class BRU : System.Windows.Window {
        
        /// <summary>
        /// Names the data file as DataTable.ПапкаДанных + this Guid + ".bru". LoadData also
        /// compares it with the Guid stored inside the file and rejects the file on a mismatch.
        /// </summary>
        private System.Guid ИдентификаторФайла;
        
        /// <summary>
        /// When true at load, Page_Loaded does not try LoadData and builds the default layout
        /// instead. A failed LoadData sets it to true as well.
        /// </summary>
        private bool НетЕщеФайла;

        /// <summary>
        /// Name of the serial port used for import and programming. LoadData overwrites it from the
        /// file, and Page_Loaded replaces it with the first available port when it is empty or no
        /// longer listed.
        /// </summary>
        public string ИмяПорта = "";

        /// <summary>
        /// Set by any edit and cleared only by a successful SaveData or LoadData. OnClosing offers
        /// to save while it is true.
        /// </summary>
        public bool БылиИзменения = false;

        /// <summary>
        /// When true, SaveData returns false, the save button is disabled, import is refused and
        /// closing asks nothing. Every section is created with this value, and loaded sections are
        /// forced blocked.
        /// </summary>
        private bool ГлобальнаяБлокировка = false;

        /// <summary>
        /// True while a section simulation runs (see RazdelSimulateClick). Most handlers then
        /// return at once, and closing the window is cancelled.
        /// </summary>
        public bool БлокироватьВсеДействия = false;

        /// <summary>
        /// Factory preset mode: Page_Loaded builds a fixed layout instead of reading a file, and
        /// import is refused.
        /// </summary>
        public bool Базовая = false;

        /// <summary>
        /// Only tested for "16" found past its first character. In that case ЧислоШС gives 16 loops
        /// and the 16-loop group split applies; otherwise 24 loops are used.
        /// </summary>
        public string МодельПК = "";

        /// <summary>
        /// ЧислоРеле searches it for "8", then for "16", past the first character, to pick the
        /// relay count.
        /// </summary>
        public string МодельБРУ = "";

        /// <summary>
        /// Mirrors whether a simulation runs; it is always set together with
        /// БлокироватьВсеДействия.
        /// </summary>
        private bool ИдетСимуляция = false;

        /// <summary>
        /// Stores the flags and fills the port list; sections and loops are only built in
        /// Page_Loaded. МодельПК and МодельБРУ must therefore be assigned before the window loads,
        /// otherwise they stay empty and 24 loops and 24 relays are used.
        /// </summary>
        public BRU(Guid _ИдентификаторФайла, bool _НетЕщеФайла, bool _ГлобальнаяБлокировка, bool _Базовая)
        {
            this.ГлобальнаяБлокировка = _ГлобальнаяБлокировка;
            this.ИдентификаторФайла = _ИдентификаторФайла;
            this.НетЕщеФайла = _НетЕщеФайла;
            this.Базовая = _Базовая;
            
            InitializeComponent();

            // A snapshot of the ports present at this moment. Page_Loaded queries the ports again
            // when it picks the selection.
            this.comboBoxПорты.ItemsSource = SerialPort.GetPortNames();

            this.БылиИзменения = false;

            this.БлокироватьВсеДействия = false;

            this.ИдетСимуляция = false;
        }

        /// <summary>
        /// Handles AddClicked of a loop button in SHS and moves that loop into the current section.
        /// It refuses when no section is current or the section's type is still None. It asks for
        /// the group type first when the group's combobox has nothing selected, and asks for
        /// confirmation when the group type differs from the section type.
        /// </summary>
        private void SHSAdd_Clicked(object sender, RoutedEventArgs e)
        {
            if (this.БлокироватьВсеДействия) return;
            if (this.razdelStack1.ТекущийРаздел == null)
            {
                MessageBox.Show("Не выбран раздел для вставки шлейфа!", "Внимание!");
                return;
            }
            if (this.razdelStack1.ТекущийРаздел.ТипРаздела == EТипРаздела.None)
            {
                MessageBox.Show("Укажите сначало тип раздела (пожарный или охранный) щелкнув правой кнопкой мыши по знаку вопроса.", "Внимание!");
                return;
            }

            EТипРаздела ПроверяемыйТип = EТипРаздела.None;

            // The button's group number, from ОпределитьНомерГруппы, picks which combobox's type
            // is checked. With any number other than 1..3, ПроверяемыйТип stays None and the
            // mismatch question below appears.
            if (((BRU_Config.Controls.ButtonWithNumber)(e.Source)).НомерГруппы == 1)
            {
                if (this.comboBoxГруппа1.SelectedIndex == -1)
                {
                    MessageBox.Show("Укажите сначало тип группы 1 (пожарный или охранный)", "Внимание!");
                    // The focus call is queued: a pool thread waits 100 ms and then dispatches
                    // Focus to the combobox's UI thread, after the message box has already
                    // returned.
                    ThreadPool.QueueUserWorkItem(a => { Thread.Sleep(100); this.comboBoxГруппа1.Dispatcher.Invoke(new System.Action(() => { this.comboBoxГруппа1.Focus(); })); });
                    return;
                }

                ПроверяемыйТип = ((ТипГруппыШС) this.comboBoxГруппа1.SelectedItem).ТипГруппы;
            }

            if (((BRU_Config.Controls.ButtonWithNumber)(e.Source)).НомерГруппы == 2)
            {
                if (this.comboBoxГруппа2.SelectedIndex == -1)
                {
                    MessageBox.Show("Укажите сначало тип группы 2 (пожарный или охранный)", "Внимание!");
                    ThreadPool.QueueUserWorkItem(a => { Thread.Sleep(100); this.comboBoxГруппа2.Dispatcher.Invoke(new System.Action(() => { this.comboBoxГруппа2.Focus(); })); });
                    return;
                }

                ПроверяемыйТип = ((ТипГруппыШС)this.comboBoxГруппа2.SelectedItem).ТипГруппы;
            }

            if (((BRU_Config.Controls.ButtonWithNumber)(e.Source)).НомерГруппы == 3)
            {
                if (this.comboBoxГруппа3.SelectedIndex == -1)
                {
                    MessageBox.Show("Укажите сначало тип группы 3 (пожарный или охранный)", "Внимание!");
                    ThreadPool.QueueUserWorkItem(a => { Thread.Sleep(100); this.comboBoxГруппа3.Dispatcher.Invoke(new System.Action(() => { this.comboBoxГруппа3.Focus();})); });
                    return;
                }

                ПроверяемыйТип = ((ТипГруппыШС)this.comboBoxГруппа3.SelectedItem).ТипГруппы;
            }

            // Only an explicit No stops the insert; Yes is the default button.
            if (ПроверяемыйТип != this.razdelStack1.ТекущийРаздел.ТипРаздела)
            {
                if (MessageBox.Show("Вы вставляете ШС " + ПроверяемыйТип + " в раздел " + this.razdelStack1.ТекущийРаздел.ТипРаздела + "! Продолжить?", "Подтвердите", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.No) return;
            }

            // The button leaves SHS only when AddPlum accepts the loop; otherwise it stays in SHS
            // for another try.
            if (this.razdelStack1.ТекущийРаздел.AddPlum((BRU_Config.Controls.ButtonWithNumber)e.Source))
            {
                this.SHS.Children.Remove((BRU_Config.Controls.ButtonWithNumber)e.Source);
            }

            // Marked as changed even when AddPlum refused the loop.
            this.БылиИзменения = true;
        }

        /// <summary>
        /// Shows the section raised in the routed event. The first tab of ConfigTab gets a header
        /// and the section's content, and the first tab of ReleTab gets its free relays.
        /// </summary>
        private void NewRazdelSelected(object sender, RoutedEventArgs e)
        {
            if (this.БлокироватьВсеДействия) return;
            Razdel r = (Razdel)(e.OriginalSource);

            // Header example: a fire-type section 3 with description "X" reads "Пожарный раздел 3
            // - X", while a section of type None gets the plain "Раздел " prefix.
            string Заголовок = "Раздел ";
            if (r.ТипРаздела == EТипРаздела.пожарный) Заголовок = "Пожарный раздел ";
            else if (r.ТипРаздела == EТипРаздела.охранный) Заголовок = "Охранный раздел ";

            ((TabItem)this.ConfigTab.Items[0]).Header = (Заголовок + r.НомерРаздела + " - " + r.Описание);
            ((TabItem)this.ConfigTab.Items[0]).Content = r.Содержимое;
            ((TabItem)this.ReleTab.Items[0]).Content = r.СвободныеРеле;
        }

        /// <summary>
        /// Maps a loop number to group 1, 2 or 3. On a 16-loop model, loops 1–6 are group 1, 7–11
        /// are group 2 and everything else is group 3; otherwise the split is 1–8, 9–16 and the
        /// rest. Example: loop 7 is group 2 on a 16-loop model and group 1 otherwise, and numbers
        /// below 1 fall into group 3.
        /// </summary>
        private int ОпределитьНомерГруппы(int НомерШС)
        {
            if (this.МодельПК.IndexOf("16") > 0)
                if (НомерШС >= 1 && НомерШС <= 6) return 1; else if (НомерШС >= 7 && НомерШС <= 11) return 2; else return 3;
            else
                if (НомерШС >= 1 && НомерШС <= 8) return 1; else if (НомерШС >= 9 && НомерШС <= 16) return 2; else return 3;
        }

        /// <summary>
        /// Returns 16 only when МодельПК contains "16" at an index above 0, so a model string that
        /// begins with "16" counts as 24.
        /// </summary>
        public int ЧислоШС()
        {
            if (this.МодельПК.IndexOf("16") > 0) return 16;
            else return 24;
        }

        /// <summary>
        /// "8" is tested first, so a name such as "X-18" yields 8. "X-16" yields 16, and a name
        /// with neither yields 24.
        /// </summary>
        public int ЧислоРеле()
        {
            if (this.МодельБРУ.IndexOf("8") > 0) return 8;
            else if (this.МодельБРУ.IndexOf("16") > 0) return 16;
            else return 24;
        }

        /// <summary>
        /// Builds the window's starting state behind a splash screen. It fills the combobox items,
        /// then applies the factory preset, the saved file or the empty default layout, and finally
        /// sets the port selection and the group tooltips.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Splasher.ShowSplash();

            if (System.ComponentModel.LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                // NaN lets the window size itself to its content; in the designer it keeps its
                // fixed size.
                this.Width = Double.NaN;
                this.Height = Double.NaN;
            }

            // Item order matters: SaveData stores SelectedIndex and LoadData restores it, so index
            // 0 must stay пожарный and index 1 охранный in all three comboboxes.
            this.comboBoxГруппа1.Items.Add(new ТипГруппыШС() { ТипГруппы = EТипРаздела.пожарный });
            this.comboBoxГруппа1.Items.Add(new ТипГруппыШС() { ТипГруппы = EТипРаздела.охранный });

            this.comboBoxГруппа2.Items.Add(new ТипГруппыШС() { ТипГруппы = EТипРаздела.пожарный });
            this.comboBoxГруппа2.Items.Add(new ТипГруппыШС() { ТипГруппы = EТипРаздела.охранный });

            this.comboBoxГруппа3.Items.Add(new ТипГруппыШС() { ТипГруппы = EТипРаздела.пожарный });
            this.comboBoxГруппа3.Items.Add(new ТипГруппыШС() { ТипГруппы = EТипРаздела.охранный });

            // Factory preset: 24 sections, where section i holds loop i and relay i and is then
            // blocked. The count is fixed at 24 and does not use ЧислоШС or ЧислоРеле.
            if (this.Базовая)
            {
                this.SHS.Children.Clear();

                int i;

                for (i = 1; i < 25; i++)
                {
                    // Relay descriptions live in the application resources ReleComm1..ReleComm24.
                    // SaveData reads each one with FindResource, which throws for a missing key,
                    // so all 24 must be set before saving.
                    Application.Current.Resources["ReleComm" + i] = "(Описание реле)";
                }

                for (i = 1; i < 25; i++)
                {
                    // The section receives the window itself and the global lock, and its three
                    // events are routed back to this window's handlers.
                    Razdel r = new Razdel(i, this.ГлобальнаяБлокировка, this);
                    r.PlumDeleted += PlumDeleted;
                    r.RazdelChanged += RazdelChanged;
                    r.RazdelSimulateClick += RazdelSimulateClick;
                    this.razdelStack1.AddRazdel(r);
                    int НомерГруппыБРУ = ОпределитьНомерГруппы(i);
                    ButtonWithNumber b = new ButtonWithNumber(i, НомерГруппыБРУ);
                    b.Width = this.Originbutton.Width;
                    b.Height = this.Originbutton.Height;
                    b.label.Content = "ШС " + i;
                    b.ТипРаздела = EТипРаздела.None;

                    r.AddPlum(b);


                    // Every section lists all 24 relays as free. Relay j == i is taken as the last
                    // child of the free list right after AddFreeRele appended it, and is put into
                    // use. Example: section 5 ends with relays 1–4 free, relay 5 in use and 6–24
                    // free.
                    for (int j = 1; j <= 24; j++)
                    {
                        r.AddFreeRele(j);

                        if (j == i)
                        {
                            r.AddRele((Rele)(r.СвободныеРеле.RELES.Children[r.СвободныеРеле.RELES.Children.Count - 1]));
                        }
                    }

                    // Blocked only after the loop was added, because AddPlum refuses a blocked
                    // section.
                    r.Bloked = true;

                    r.Содержимое.РежимВводаЗадержки = E_РежимВводаЗадержки.секунды;

                }
            }
            else
            {
                // The file is tried unless the caller said none exists yet; a failed load falls
                // through to the default layout below.
                if (!this.НетЕщеФайла)
                {
                    this.НетЕщеФайла = !LoadData();
                }

                // Default layout: every loop waits in SHS, no section holds loops, and each of the
                // 24 sections lists ЧислоРеле free relays.
                if (this.НетЕщеФайла)
                {
                    this.SHS.Children.Clear();
                    // Sections that a failed load had already added go as well.
                    this.razdelStack1.ZONES.Children.Clear();

                    // Example: a МодельПК of "X-16" gives 16 buttons, ШС 1..ШС 16, in groups 1–6,
                    // 7–11 and 12–16.
                    int ЧислоШлейфов = this.ЧислоШС();

                    for (int i = 1; i <= ЧислоШлейфов; i++)
                    {
                        int НомерГруппыБРУ = ОпределитьНомерГруппы(i);

                        ButtonWithNumber b = new ButtonWithNumber(i, НомерГруппыБРУ);
                        b.Width = this.Originbutton.Width;
                        b.Height = this.Originbutton.Height;
                        b.label.Content = "ШС " + i;
                        b.ТипРаздела = EТипРаздела.None;
                        // Buttons in SHS need this handler so they can be moved into a section;
                        // the preset loops go straight into sections and do not get it.
                        b.AddClicked += this.SHSAdd_Clicked;

                        this.SHS.Children.Add(b);
                    }


                    // A failed load may already have overwritten some of these resources, so all
                    // 24 are reset.
                    for (int i = 1; i < 25; i++)
                    {
                        Application.Current.Resources["ReleComm" + i] = "(Описание реле)";
                    }


                    for (int i = 1; i < 25; i++)
                    {
                        Razdel r = new Razdel(i, this.ГлобальнаяБлокировка, this);
                        r.PlumDeleted += PlumDeleted;
                        r.RazdelChanged += RazdelChanged;
                        r.RazdelSimulateClick += RazdelSimulateClick;
                        this.razdelStack1.AddRazdel(r);

                        // Example: a МодельБРУ of "X-8" gives relays 1..8 in every section.
                        int ЧислоРелеБРУ = this.ЧислоРеле();

                        for (int j = 1; j <= ЧислоРелеБРУ; j++)
                        {
                            r.AddFreeRele(j);
                        }

                        r.Содержимое.РежимВводаЗадержки = E_РежимВводаЗадержки.секунды;
                    }

                    // A failed load may have left one of the removed sections current.
                    this.razdelStack1.ТекущийРаздел = (Razdel)this.razdelStack1.ZONES.Children[0];
                }
            }

            // Keeps the stored port if it is still present; otherwise it takes the first present
            // port, or "" when there is none. Example: a stored "COM3" with COM1 and COM4 present
            // ends as "COM1".
            string[] Порты = SerialPort.GetPortNames();

            if (this.ИмяПорта == "" && Порты.Length > 0) this.ИмяПорта = Порты[0];

            bool Есть = false;

            foreach (string p in Порты)
            {
                if (p == this.ИмяПорта)
                {
                    Есть = true;
                    break;
                }
            }

            if (!Есть)
            {
                if (Порты.Length > 0) this.ИмяПорта = Порты[0];
                else this.ИмяПорта = "";
            }

            // When the name is in the list, this selects it and comboBoxПорты_SelectionChanged
            // stores the same name again.
            this.comboBoxПорты.SelectedItem = this.ИмяПорта;

            // Under the global lock the configuration can be viewed but not saved.
            if (ГлобальнаяБлокировка)
            {
                this.buttonСохранить.IsEnabled = false;
            }

            // The tooltips name the same loop ranges per group as ОпределитьНомерГруппы.
            if (this.МодельПК.IndexOf("16") > 0)
            {
                this.comboBoxГруппа1.ToolTip = "ШС 1..6 \n\rВЭРС-ПК J1 установлена - охранная\n\rJ1 снята - пожарная";
                this.comboBoxГруппа2.ToolTip = "ШС 7..11 \n\rВЭРС-ПК J2 установлена - охранная\n\rJ2 снята - пожарная";
                this.comboBoxГруппа3.ToolTip = "ШС 12..16 \n\rВЭРС-ПК J3 установлена - охранная\n\rJ3 снята - пожарная";
            }
            else
            {
                this.comboBoxГруппа1.ToolTip = "ШС 1..8 \n\rВЭРС-ПК J1 установлена - охранная\n\rJ1 снята - пожарная";
                this.comboBoxГруппа2.ToolTip = "ШС 9..16 \n\rВЭРС-ПК J2 установлена - охранная\n\rJ2 снята - пожарная";
                this.comboBoxГруппа3.ToolTip = "ШС 17..24 \n\rВЭРС-ПК J3 установлена - охранная\n\rJ3 снята - пожарная";
            }

            Splasher.CloseSplash();


            this.Focus();
        }

        /// <summary>
        /// Raised by a section on any change inside it; the handler only marks the configuration as
        /// unsaved.
        /// </summary>
        private void RazdelChanged(object sender, RoutedEventArgs e)
        {
            this.БылиИзменения = true;
        }

        /// <summary>
        /// Returns a loop removed from a section to SHS as a new button with the same number,
        /// group, description and type. It is inserted before the first button with a higher
        /// number, so an ascending SHS stays ascending. Example: with buttons 2, 5 and 9, a
        /// returned loop 7 goes to index 2, giving 2, 5, 7, 9. With no higher number present, the
        /// button is appended.
        /// </summary>
        private void PlumDeleted(object sender, RoutedEventArgs e)
        {
            PlumElement p = (PlumElement)(e.OriginalSource);

            ButtonWithNumber b = new ButtonWithNumber(p.Number,p.НомерГруппы, p.Описание);

            b.Width = this.Originbutton.Width;
            b.Height = this.Originbutton.Height;

            b.Width = this.Originbutton.Width;
            b.label.Content = "ШС " + p.Number;
            b.ТипРаздела = p.ТипРаздела;
            // Without this handler the returned loop could not be added to a section again.
            b.AddClicked += this.SHSAdd_Clicked;

            int i = 0;
            bool Ok = false;

            // The cast in foreach expects every child of SHS to be a ButtonWithNumber.
            foreach (ButtonWithNumber k in this.SHS.Children)
            {
                if (k.Number > p.Number)
                {
                    this.SHS.Children.Insert(i, b);
                    Ok = true;
                    break;
                }
                ++i;
            }

            if (!Ok)
            {
                this.SHS.Children.Add(b);
            }


            this.БылиИзменения = true;
        }

        /// <summary>
        /// Writes the whole configuration to the .bru file, returning true and clearing
        /// БылиИзменения on success. The existing file is first renamed to .bak, replacing any
        /// older .bak, so one previous version is kept. Every failure shows a message and returns
        /// false. LoadData reads the fields back in exactly this order, so any change here needs
        /// the same change there.
        /// </summary>
        public bool SaveData()
        {

            // Under the global lock nothing is written and the caller sees false.
            if (this.ГлобальнаяБлокировка) return false;

            string Fil;
            Fil = DataTable.ПапкаДанных + this.ИдентификаторФайла + ".bru";

            try
            {
                if (!Directory.Exists(DataTable.ПапкаДанных)) Directory.CreateDirectory(DataTable.ПапкаДанных);
            }
            catch (Exception e)
            {
                MessageBox.Show("Ошибка создания папки для данных " + DataTable.ПапкаДанных + " " + e.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            try
            {
                if (File.Exists(Fil))
                {
                    if (File.Exists(Fil + ".bak"))
                    {
                        File.Delete(Fil + ".bak");
                    }

                    // From here on, a failed write leaves the previous contents in the .bak file.
                    File.Move(Fil, Fil + ".bak");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Ошибка удаления старого файла данных " + Fil + " " + e.Message, "Внимание!");
                return false;
            }
            
            FileStream stream = null;
            try
            {
                // CreateNew fails if the file already exists; the old file was just moved away, so
                // this one is new.
                stream = new FileStream(Fil, FileMode.CreateNew);
                var writer = new BinaryWriter(stream);

                // LoadData accepts only these two header bytes, 17 and 0, and rejects a file that
                // starts with anything else.
                writer.Write((byte)17); // Версия программы
                writer.Write((byte)0); // совместимость

                // Stored as text; LoadData parses it and compares it with the window's Guid.
                writer.Write(this.ИдентификаторФайла.ToString()); // ИдентификаторФайла
                writer.Write(this.ИмяПорта);

                // -1 is stored for a group that has no type yet.
                writer.Write(this.comboBoxГруппа1.SelectedIndex); // группы охранные или пожарные
                writer.Write(this.comboBoxГруппа2.SelectedIndex);
                writer.Write(this.comboBoxГруппа3.SelectedIndex);

                // All 24 relay descriptions are written, even when the model has fewer relays.
                for (int i = 1; i < 25; i++)
                {
                    writer.Write((string)Application.Current.FindResource("ReleComm" + i));
                }

                // Unassigned loops: an Int32 count, then for each loop a byte number, a byte group
                // and a length-prefixed string description.
                int C = this.SHS.Children.Count;
                writer.Write(C);
                foreach (ButtonWithNumber k in this.SHS.Children)
                {
                    writer.Write((byte)(k.Number));
                    writer.Write((byte)(k.НомерГруппы));
                    writer.Write(k.Описание);
                }

                // The current section number is written as a byte, and LoadData uses it as a
                // 1-based position in the section list. A null current section throws here, and
                // the catch reports it as a write failure.
                writer.Write((byte)this.razdelStack1.ТекущийРаздел.НомерРаздела);
                C = this.razdelStack1.ZONES.Children.Count;
                writer.Write(C);
                // Each section writes a byte number, a byte type, its description and the blocked
                // flag. Three lists follow, each preceded by an Int32 count: loops, free relays
                // (byte number, UInt16 NumLinks) and relays in use (byte number, Int32 delay).
                foreach (Razdel r in this.razdelStack1.ZONES.Children)
                {
                    writer.Write((byte)(r.НомерРаздела));
                    writer.Write((byte)(r.ТипРаздела));
                    writer.Write(r.Описание);

                    writer.Write(r.Bloked);

                    C = r.Содержимое.PlumstackPanel.TRStack.Children.Count;
                    writer.Write(C);
                    foreach (PlumElement p_tmp in r.Содержимое.PlumstackPanel.TRStack.Children)
                    {
                        writer.Write((byte)(p_tmp.Number)); // шлейфы
                        writer.Write((byte)(p_tmp.НомерГруппы));
                        writer.Write(p_tmp.Описание);
                    }

                    C = r.СвободныеРеле.RELES.Children.Count; // реле свободные
                    writer.Write(C);
                    foreach (Rele rel_tmp in r.СвободныеРеле.RELES.Children)
                    {
                        writer.Write((byte)rel_tmp.TriggerNumber);
                        writer.Write((UInt16)(rel_tmp.NumLinks));
                    }

                    C = r.Содержимое.triggerStack.TRStack.Children.Count; // задействованные реле
                    writer.Write(C);
                    foreach (TrigerEdit t_tmp in r.Содержимое.triggerStack.TRStack.Children)
                    {
                        writer.Write((byte)(t_tmp.TriggerNumber));
                        writer.Write(t_tmp.Задержка);
                    }
                }

                // BinaryWriter.Close also closes the stream, so the second close does nothing
                // more.
                writer.Close();
                stream.Close();
            }
            catch (Exception e)
            {
                // Closing flushes what is left and can fail the same way; the file is released
                // either way.
                try { if (stream != null) stream.Close(); } catch { }
                MessageBox.Show("Ошибка записи файла конфигурации " + Fil + " " + e.Message, "Внимание!");

                return false;
            }

            // The dirty flag is cleared only after everything was written.
            this.БылиИзменения = false;
            return true;
        }

        /// <summary>
        /// Reads the .bru file written by SaveData and rebuilds SHS, the group types, the relay
        /// descriptions and the sections; returns true on success. A missing file returns false
        /// with no message. A wrong header byte, compatibility byte or Guid, or any read error,
        /// shows a message and returns false. Controls are changed while reading, so a failure part
        /// way leaves SHS and some sections filled; Page_Loaded clears these before it builds the
        /// default layout.
        /// </summary>
        public bool LoadData()
        {
            string Fil;
            Fil = DataTable.ПапкаДанных + this.ИдентификаторФайла + ".bru";

            if (!File.Exists(Fil)) return false;

            FileStream stream = null;
            try
            {
                stream = new FileStream(Fil, FileMode.Open);
                var reader = new BinaryReader(stream);
                // The first byte must be 17 and the second 0, as SaveData writes them.
                byte b = reader.ReadByte();
                if (b != 17)
                {
                    reader.Close();
                    stream.Close();
                    MessageBox.Show("Ошибка формата файла данных " + Fil, "Внимание!");

                    return false;

                }
                b = reader.ReadByte(); // совместимость
                if (b != 0)
                {
                    reader.Close();
                    stream.Close();
                    MessageBox.Show("Ошибка формата файла данных (не та версия): " + Fil, "Внимание!");

                    return false;

                }

                Guid g;
                // A Guid that cannot be parsed is treated the same as a different Guid.
                if (!Guid.TryParse(reader.ReadString(), out g) || g != this.ИдентификаторФайла)
                {
                    reader.Close();
                    stream.Close();
                    MessageBox.Show("Ошибка формата файла данных (не тот идентификатор): " + Fil, "Внимание!");

                    return false;

                }

                this.ИмяПорта = reader.ReadString();

                // The stored indices select the group types; the loop types below are derived from
                // these selections and are not stored per loop.
                this.comboBoxГруппа1.SelectedIndex = reader.ReadInt32();
                this.comboBoxГруппа2.SelectedIndex = reader.ReadInt32();
                this.comboBoxГруппа3.SelectedIndex = reader.ReadInt32();

                for (int i = 1; i < 25; i++)
                {
                    Application.Current.Resources["ReleComm" + i] = reader.ReadString();
                }

                // SHS is emptied before it is refilled from the file.
                int NLinks = reader.ReadInt32();
                this.SHS.Children.Clear();
                for (int i = 0; i < NLinks; i++)
                {
                    // C# evaluates arguments left to right, so the three reads take number, group
                    // and description in the order SaveData wrote them.
                    ButtonWithNumber b1 = new ButtonWithNumber(reader.ReadByte(), reader.ReadByte(), reader.ReadString());
                    b1.Width = this.Originbutton.Width;
                    b1.Height = this.Originbutton.Height;
                    b1.label.Content = "ШС " + b1.Number;
                    b1.AddClicked += this.SHSAdd_Clicked;
                    EТипРаздела Тип = EТипРаздела.None;

                    // Each loop's type comes from its group's combobox, or stays None when that
                    // group has no type.
                    if (b1.НомерГруппы == 1 && this.comboBoxГруппа1.SelectedIndex != -1) Тип = ((ТипГруппыШС) this.comboBoxГруппа1.SelectedItem).ТипГруппы;
                    if (b1.НомерГруппы == 2 && this.comboBoxГруппа2.SelectedIndex != -1) Тип = ((ТипГруппыШС)this.comboBoxГруппа2.SelectedItem).ТипГруппы;
                    if (b1.НомерГруппы == 3 && this.comboBoxГруппа3.SelectedIndex != -1) Тип = ((ТипГруппыШС)this.comboBoxГруппа3.SelectedItem).ТипГруппы;

                    b1.ТипРаздела = Тип;

                    this.SHS.Children.Add(b1);
                }

                // The 1-based number of the section that was current; it is applied after all
                // sections are added.
                int NowZone = reader.ReadByte();

                NLinks = reader.ReadInt32();

                for (int i = 0; i < NLinks; i++)
                {
                    // The remaining section fields must be read in the same order SaveData wrote
                    // them.
                    Razdel r = new Razdel(reader.ReadByte(), this.ГлобальнаяБлокировка, this);
                    r.ГлобальнаяБлокировка = ГлобальнаяБлокировка;
                    r.ТипРаздела = (EТипРаздела)(reader.ReadByte());
                    r.Описание = reader.ReadString();

                    // Read now but applied only after the loops and relays are added, since
                    // AddPlum refuses a blocked section.
                    bool ШлейфыБлокированы = reader.ReadBoolean();

                    int L = reader.ReadInt32();
                    for (int j = 0; j < L; j++)
                    {
                        ButtonWithNumber b1 = new ButtonWithNumber(reader.ReadByte(), reader.ReadByte(), reader.ReadString());
                        EТипРаздела Тип = EТипРаздела.None;

                        if (b1.НомерГруппы == 1 && this.comboBoxГруппа1.SelectedIndex != -1) Тип = ((ТипГруппыШС) this.comboBoxГруппа1.SelectedItem).ТипГруппы;
                        if (b1.НомерГруппы == 2 && this.comboBoxГруппа2.SelectedIndex != -1) Тип = ((ТипГруппыШС)this.comboBoxГруппа2.SelectedItem).ТипГруппы;
                        if (b1.НомерГруппы == 3 && this.comboBoxГруппа3.SelectedIndex != -1) Тип = ((ТипГруппыШС)this.comboBoxГруппа3.SelectedItem).ТипГруппы;

                        b1.ТипРаздела = Тип;

                        r.AddPlum(b1);
                    }

                    L = reader.ReadInt32();
                    for (int j = 0; j < L; j++)
                    {
                        byte FreeReleNumber = reader.ReadByte();
                        // Read only to keep the stream position; the value is not used.
                        UInt16 Flags = reader.ReadUInt16();

                        r.AddFreeRele(FreeReleNumber);
                    }

                    L = reader.ReadInt32();

                    for (int j = 0; j < L; j++)
                    {
                        byte ReleNumber = reader.ReadByte();

                        // As in the factory preset: made free first, so it keeps its AddClicked handler.
                        r.AddFreeRele(ReleNumber);
                        Rele rel = (Rele)(r.СвободныеРеле.RELES.Children[r.СвободныеРеле.RELES.Children.Count - 1]);

                        // AddRele returns the editor whose delay is then set from the file.
                        TrigerEdit t = r.AddRele(rel);

                        t.Задержка = reader.ReadInt32();
                    }

                    r.PlumDeleted += this.PlumDeleted;
                    r.RazdelChanged += this.RazdelChanged;
                    r.RazdelSimulateClick += RazdelSimulateClick;

                    // The global lock overrides the stored flag and blocks every loaded section.
                    if (ГлобальнаяБлокировка)
                    {
                        r.Bloked = true;
                    }
                    else
                    {
                        r.Bloked = ШлейфыБлокированы;
                    }

                    r.Содержимое.РежимВводаЗадержки = E_РежимВводаЗадержки.секунды;

                    this.razdelStack1.AddRazdel(r);
                }

                // Assumes the sections were stored in order 1, 2, …, so section N sits at position
                // N - 1. A stored 0 or a number that is too high throws and is reported as a read
                // error.
                this.razdelStack1.ТекущийРаздел = (Razdel)this.razdelStack1.ZONES.Children[NowZone - 1];
                reader.Close();
                stream.Close();

            }
            catch (Exception e)
            {
                // Sections and loops added before the error stay in place.
                if (stream != null) stream.Close();
                MessageBox.Show("Ошибка чтения файла данных " + Fil + " " + e.Message, "Внимание!");

                return false;
            }

            this.БылиИзменения = false;
            return true;
        }


        /// <summary>
        /// Replaces the configuration with one read from the device over the serial port, returning
        /// true on success. Row 0 from the device gives the section of each of the 24 loops, and
        /// rows 1..24 give 24 two-byte relay entries per section. The current contents are cleared
        /// only after the port opens and row 0 arrives. A failure after that point leaves a partly
        /// rebuilt configuration that is marked as changed.
        /// </summary>
        public bool ЗагрузкаИзПрибора()
        {
            ReleOn r1 = null;
            try
            {
                bool Есть = false;

                // Confirmation is asked only when some section holds loops or relays in use.
                foreach (Razdel r in this.razdelStack1.ZONES.Children)
                {
                    if (r.Содержимое.PlumstackPanel.TRStack.Children.Count > 0)
                    {
                        Есть = true;
                        break;
                    }
                    else if (r.Содержимое.triggerStack.TRStack.Children.Count > 0)
                    {
                        Есть = true;
                        break;
                    }
                }

                if (Есть && MessageBox.Show("Данные текущей конфигурации будут потеряны! Продолжить?", "Подтвердите", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.No) return false;

                r1 = new ReleOn(this.ИмяПорта);

                // When the port fails to open, the method returns without a message of its own.
                if (!r1.ОткрытьПорт())
                {
                    Splasher.CloseSplash();
                    return false;
                }
                // Row 0 answers whether the device is ready; its bytes 5..28 are used below.
                if (!r1.ЗапросСтроки(0))
                {
                    MessageBox.Show("Нет готовности устройства на порту " + this.ИмяПорта, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                    r1.Close();
                    return false;
                }

                Splasher.ShowSplash();

                this.SHS.Children.Clear();
                // Set before the rebuild, so a later failure still counts as an unsaved change.
                this.БылиИзменения = true; // отметка об изменении
                // Очистка
                foreach (Razdel r in this.razdelStack1.ZONES.Children)
                {
                    r.Содержимое.PlumstackPanel.TRStack.Children.Clear();
                    r.СвободныеРеле.RELES.Children.Clear();
                    r.Содержимое.triggerStack.TRStack.Children.Clear();
                    // AddPlum refuses a blocked section, and the loops are added before the relays.
                    r.Bloked = false;
                }


                // Loop n's section number is byte n + 4 of row 0, where 0 means unassigned.
                // Example: byte 7 equal to 3 puts loop 3 into section 3, which is
                // ZONES.Children[2]. All 24 loops are handled whatever ЧислоШС returns, and their
                // types stay None.
                for (int n = 1; n < 25; n++)
                {
                    int НомерГруппы = ОпределитьНомерГруппы(n);

                    if (r1.comBufferGlobal[n + 4] != 0) // 5,6,7,8...
                    {
                        ButtonWithNumber b = new ButtonWithNumber(n, НомерГруппы);
                        b.ТипРаздела = EТипРаздела.None;

                        ((Razdel)this.razdelStack1.ZONES.Children[r1.comBufferGlobal[n + 4] - 1]).AddPlum(b);
                    }
                    else
                    {
                        // в SHS
                        ButtonWithNumber b = new ButtonWithNumber(n, НомерГруппы);
                        b.ТипРаздела = EТипРаздела.None;
                        b.Width = this.Originbutton.Width;
                        b.Height = this.Originbutton.Height;
                        b.label.Content = "ШС " + b.Number;
                        b.AddClicked += this.SHSAdd_Clicked;

                        this.SHS.Children.Add(b);
                    }

                    
                }

                // заполняем реле в разделах и задержки реле
                for (int j = 1; j < 25; j++)
                {
                    // Sections are taken by position, so section j must sit at position j - 1.
                    Razdel r = (Razdel)this.razdelStack1.ZONES.Children[j - 1];

                    r.Bloked = false;

                    // All 24 relays start free; those the device reports are moved out below.
                    for (int i = 1; i <= 24; i++)
                    {
                        r.AddFreeRele(i);
                    }

                    // Each section's row is requested separately, and a failed request ends the
                    // import with the port closed.
                    if (!r1.ЗапросСтроки((byte)j))
                    {
                        r1.Close();

                        Splasher.CloseSplash();
                        return false;
                    }

                    // Each entry has two bytes, starting at offset 5. The first byte plus the top
                    // three bits of the second form an 11-bit delay, and the low five bits of the
                    // second are the relay number, where 0 means an empty slot. Example: bytes
                    // 0x02 and 0x65 give delay (2 << 3) | 3 = 19 and relay 5.
                    UInt32 buffer_short_position = 5;
                    for (int i = 1; i <= 24; i++)
                    {
                        int z = r1.comBufferGlobal[buffer_short_position] << 3;
                        ++buffer_short_position;
                        int num = r1.comBufferGlobal[buffer_short_position] & 0x1f;
                        z |= (r1.comBufferGlobal[buffer_short_position] & 0xe0) >> 5;
                        ++buffer_short_position;

                        if (num > 0)
                        {
                            Rele r2 = null;
                            foreach (Rele r3 in r.СвободныеРеле.RELES.Children)
                            {
                                if (r3.TriggerNumber == num)
                                {
                                    r2 = r3;
                                    break;
                                }
                            }

                            // The relay is taken off the free list explicitly before AddRele puts
                            // it into use.
                            r.СвободныеРеле.RELES.Children.Remove(r2);

                            TrigerEdit t = r.AddRele(r2);

                            t.Задержка = z;
                        }
                    }

                    r.Содержимое.РежимВводаЗадержки = E_РежимВводаЗадержки.секунды;
                }

                r1.Close();

                Splasher.CloseSplash();

            }
            catch (Exception e)
            {
                if (r1 != null) r1.Close();
                MessageBox.Show("Ошибка загрзки данных из ВЭРС БРУ" + e.Message, "Внимание!");

                Splasher.CloseSplash();
                return false;
            }

            Splasher.CloseSplash();

            return true;
        }

        /// <summary>
        /// Saves on request. SaveData shows its own messages on failure, and the success message
        /// rebuilds the same path.
        /// </summary>
        private void buttonСохранить_Click(object sender, RoutedEventArgs e)
        {
            if (this.ГлобальнаяБлокировка) return;
            if (this.БлокироватьВсеДействия) return;

            if (this.SaveData())
            {
                string Fil = DataTable.ПапкаДанных + this.ИдентификаторФайла.ToString() + ".bru";
                MessageBox.Show("Успешно сохранено в файла данных " + Fil, "Сообщение!", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// AddedItems[0] is the newly selected port name.
        /// </summary>
        private void comboBoxПорты_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ИмяПорта = (string) e.AddedItems[0];
        }

        /// <summary>
        /// Collects the configuration into two maps and opens the programming dialog for the chosen
        /// port. ШлейфыПоЗонам maps each loop number to its section number, or to 0 for loops still
        /// in SHS. Dictionary.Add throws on a repeated key, so each loop must appear only once
        /// across SHS and the sections. РелеПоРазделам maps sections 1..24 to lists of [delay,
        /// relay number] pairs in display order; for example, section 2 with relay 7 at delay 30
        /// gives 2 → [[30, 7]].
        /// </summary>
        private void buttonПрограмм_Click(object sender, RoutedEventArgs e)
        {
            if (this.БлокироватьВсеДействия) return;
            if (this.ИмяПорта == "" || this.ИмяПорта == null)
            {
                MessageBox.Show("Не выбран COM порт для связи!", "Внимание!");
                return;
            }
            DeviceProgramm d = new DeviceProgramm();

            d.Owner = this;
            d.ИмяПорта = this.ИмяПорта;

            // соотвествия шлейфов - реле разделам

            Dictionary<int, int> ШлейфыПоЗонам = new Dictionary<int, int>();

            foreach (ButtonWithNumber b in this.SHS.Children)
            {
                ШлейфыПоЗонам.Add(b.Number, 0);
            }

            foreach (Razdel r in this.razdelStack1.ZONES.Children)
            {
                foreach (PlumElement p in r.Содержимое.PlumstackPanel.TRStack.Children)
                {
                    ШлейфыПоЗонам.Add(p.Number, r.НомерРаздела);
                }
            }

            d.ШлейфыПоЗонам = ШлейфыПоЗонам;

            Dictionary<int, List<List<int>>> РелеПоРазделам = new Dictionary<int, List<List<int>>>();


            // Sections are read by position and keyed by i, again assuming section i sits at
            // position i - 1.
            for (int i = 1; i < 25; i++)
            {
                List<List<int>> List_Rele = new List<List<int>>();

                Razdel r = (Razdel)this.razdelStack1.ZONES.Children[i - 1];

                foreach (TrigerEdit rel in r.Содержимое.triggerStack.TRStack.Children)
                {
                    List<int> List_One_Rele = new List<int>();

                    List_One_Rele.Add(rel.Задержка);
                    List_One_Rele.Add(rel.TriggerNumber);

                    List_Rele.Add(List_One_Rele);
                }

                РелеПоРазделам.Add(i, List_Rele);
            }

            d.РелеПоРазделам = РелеПоРазделам;


            // Modal, with this window as owner; the maps are only handed over and nothing here
            // reads them back.
            d.ShowDialog();

        }

        /// <summary>
        /// Offers to save unsaved changes, skipped under the global lock or during a simulation.
        /// The answer does not stop closing, and a failed save only shows SaveData's message.
        /// </summary>
        public void OnClosing()
        {
            if (ГлобальнаяБлокировка) return;
            if (this.БлокироватьВсеДействия) return;

            if (this.БылиИзменения)
            {
                if (MessageBox.Show("Были изменения! Сохранить перед закрытием?", "Подтвердите", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    if (this.SaveData())
                    {
                        string Fil = DataTable.ПапкаДанных + this.ИдентификаторФайла.ToString() + ".bru";
                        MessageBox.Show("Успешно сохранено в файла данных " + Fil, "Сообщение!", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }


        }

        /// <summary>
        /// Closing is cancelled while a simulation runs. Otherwise the save prompt runs and the
        /// window closes whatever the answer.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.БлокироватьВсеДействия)
            {
                e.Cancel = true;
                MessageBox.Show("Остановите сначало симуляцию!", "Внимание!");
                return;
            } 
            this.OnClosing();
        }

        /// <summary>
        /// A nonzero TriggerNumber starts simulation mode and zero ends it, with both flags
        /// following. For example, TriggerNumber 3 blocks all actions until an event with 0
        /// arrives.
        /// </summary>
        private void RazdelSimulateClick(object sender, RoutedEventArgs e)
        {
            this.ИдетСимуляция = ((ReleEventArgs)e).TriggerNumber != 0;
            this.БлокироватьВсеДействия = this.ИдетСимуляция;
        }

        /// <summary>
        /// Import is refused for the factory preset and under the global lock; otherwise the device
        /// read runs and its result is not checked.
        /// </summary>
        private void buttonImport_Click(object sender, RoutedEventArgs e)
        {
            if (Базовая)
            {
                MessageBox.Show("Заводская конфигурация, изменения заблокированы.", "Внимание!");
                return;
            }
            if (ГлобальнаяБлокировка)
            {
                MessageBox.Show("Изменения заблокированы на уровне записи, закройте окно настройки и щелкните по замку для разблокировки в списке настроек.", "Внимание!");
                return;
            }

            this.ЗагрузкаИзПрибора();
        }

        /// <summary>
        /// Applies the type chosen for group 1 to every group-1 loop, both the buttons in SHS and
        /// the loops already placed in sections. Groups 2 and 3 have matching handlers with their
        /// own number.
        /// </summary>
        private void comboBoxГруппа1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EТипРаздела Тип = ((ТипГруппыШС)this.comboBoxГруппа1.SelectedItem).ТипГруппы;
            
            foreach (ButtonWithNumber b in this.SHS.Children)
            {
                if (b.НомерГруппы == 1)
                {
                    b.ТипРаздела = Тип;
                }
            }

            foreach (Razdel r in this.razdelStack1.ZONES.Children)
            {
                foreach (PlumElement p in r.Содержимое.PlumstackPanel.TRStack.Children)
                {
                    if (p.НомерГруппы == 1)
                    {
                        p.ТипРаздела = Тип;
                    }
                }
            }
        }

        /// <summary>
        /// Same as the group 1 handler, for the loops of group 2.
        /// </summary>
        private void comboBoxГруппа2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EТипРаздела Тип = ((ТипГруппыШС)this.comboBoxГруппа2.SelectedItem).ТипГруппы;

            foreach (ButtonWithNumber b in this.SHS.Children)
            {
                if (b.НомерГруппы == 2)
                {
                    b.ТипРаздела = Тип;
                }
            }

            foreach (Razdel r in this.razdelStack1.ZONES.Children)
            {
                foreach (PlumElement p in r.Содержимое.PlumstackPanel.TRStack.Children)
                {
                    if (p.НомерГруппы == 2)
                    {
                        p.ТипРаздела = Тип;
                    }
                }
            }
        }

        /// <summary>
        /// Same as the group 1 handler, for the loops of group 3.
        /// </summary>
        private void comboBoxГруппа3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EТипРаздела Тип = ((ТипГруппыШС)this.comboBoxГруппа3.SelectedItem).ТипГруппы;

            foreach (ButtonWithNumber b in this.SHS.Children)
            {
                if (b.НомерГруппы == 3)
                {
                    b.ТипРаздела = Тип;
                }
            }

            foreach (Razdel r in this.razdelStack1.ZONES.Children)
            {
                foreach (PlumElement p in r.Содержимое.PlumstackPanel.TRStack.Children)
                {
                    if (p.НомерГруппы == 3)
                    {
                        p.ТипРаздела = Тип;
                    }
                }
            }
        }
    }
}
