/*
 * Writes a configuration to a device over a serial port from a background worker and reads each
 * row back to verify it. Window_Loaded hides the window's system menu and starts a
 * BackgroundWorker whose DoWorkHandler opens the port, writes row 0 from ШлейфыПоЗонам, then
 * writes rows 1–24 from РелеПоРазделам, and stops at the first failure. Each write or read request
 * waits for CTS and sends a frame starting 0x11 that ends in a КонтрСумма byte. ЗапросСтроки
 * collects the 54-byte reply into comBufferGlobal through comPort_DataReceived, which runs on the
 * port's event thread and shares УказательВБуфер with the worker. The window closes when the
 * worker completes.
 */
using System;
using System.IO.Ports;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Threading;

namespace BRU_Config.Dialogs
{
    /// <summary>
    /// Interaction logic for DeviceProgramm.xaml
    /// </summary>
    public partial class DeviceProgramm : Window
    {
        /// <summary>
        /// Win32 index of the window style and the system-menu style bit; Window_Loaded clears this
        /// bit to remove the title-bar menu and close button.
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x00080000;
        
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        
        /// <summary>
        /// One port per window, configured and opened in DoWorkHandler and closed there when the
        /// write loop finishes or a row fails.
        /// </summary>
        SerialPort comPort;
        /// <summary>
        /// Must be set before the window loads; DoWorkHandler stops with a message when it is null.
        /// </summary>
        public string ИмяПорта;
        /// <summary>
        /// Read by key 1..Count in order; the value for key i is written to frame byte i+4.
        /// </summary>
        public Dictionary<int,int> ШлейфыПоЗонам;
        /// <summary>
        /// Read for keys 1 to 24; each list element is a pair whose [0] and [1] are packed into two
        /// frame bytes by ЗаписатьРаздел.
        /// </summary>
        public Dictionary<int,List<List<int>>> РелеПоРазделам;
        /// <summary>
        /// 100-byte receive buffer allocated in DoWorkHandler, filled by comPort_DataReceived at
        /// УказательВБуфер and cleared by ЗапросСтроки before each read request.
        /// </summary>
        byte[] comBufferGlobal;
        /// <summary>
        /// Number of bytes received since the last reset; advanced on the port's event thread and
        /// polled by ЗапросСтроки on the worker thread.
        /// </summary>
        uint УказательВБуфер = 0;
        

        public DeviceProgramm()
        {
            InitializeComponent();
            comPort = new SerialPort();
        }
        /// <summary>
        /// Builds a 54-byte write frame for row Раздел, sends it, reads the row back with
        /// ЗапросСтроки and compares every payload byte; the first mismatch, timeout or exception
        /// shows a message and returns false.
        /// </summary>
        private bool ЗаписатьРаздел(int Раздел)
        {
            try
            {

                // Frame layout: byte 0 is 0x11, byte 1 the length 54, byte 3 the command 6, byte 4
                // the row number, bytes 5–52 the payload and byte 53 the checksum; clearing leaves
                // unused payload bytes at zero.
                byte[] comBuffer = new byte[54];
                Array.Clear(comBuffer, 0, 54);
                comBuffer[0] = 0x11;
                comBuffer[1] = 54;
                comBuffer[2] = 0;
                comBuffer[3] = 6;
                comBuffer[4] = (byte)Раздел;

                uint ПозицияВБуфере = 5;
                foreach (List<int> РелеВСекции in РелеПоРазделам[Раздел])
                {
                    // Each pair becomes two bytes: bits 3–10 of [0] form the first byte, and the
                    // second holds bits 0–2 of [0] in its top three bits with bits 0–4 of [1]
                    // below them. Example: [0]=100, [1]=7 gives 100>>3=12 and 7|(4<<5)=135.
                    // Twenty-four pairs fill bytes 5–52.
                    comBuffer[ПозицияВБуфере] = (Byte)((РелеВСекции[0] >> 3) & 0xff);
                    ПозицияВБуфере++;
                    comBuffer[ПозицияВБуфере] = (Byte)((РелеВСекции[1] & 0x1F) | ((РелеВСекции[0] & 7) << 5));
                    ПозицияВБуфере++;
                }

                // Byte 53 is still zero here, so the sum effectively covers bytes 0–52.
                comBuffer[53] = КонтрСумма(comBuffer, 53);

                УказательВБуфер = 0;

                // Waits up to 5 × 100 ms for CTS before writing; if CTS never comes, the device is
                // reported as not ready.
                if (!comPort.CtsHolding)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        Thread.Sleep(100);
                        if (comPort.CtsHolding)
                        {
                            break;
                        }
                    }
                    if (!comPort.CtsHolding)
                    {
                        MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                comPort.Write(comBuffer, 0, comBuffer.Length);

                if (!ЗапросСтроки((byte)Раздел))
                {
                    MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                // The reply has the same layout as the written frame, so payload bytes are
                // compared from offset 5 using the same packing.
                ПозицияВБуфере = 5;
                foreach (List<int> РелеВСекции in РелеПоРазделам[Раздел])
                {
                    if (comBufferGlobal[ПозицияВБуфере] != (Byte)((РелеВСекции[0] >> 3) & 0xff))
                    {
                        MessageBox.Show("Ошибка проверки задержки реле " + РелеВСекции[1].ToString() + " раздела " + Раздел.ToString()
                            + "\r\nожидали " + ((Byte)((РелеВСекции[0] >> 3) & 0xff)).ToString() + " получили "+ comBufferGlobal[ПозицияВБуфере].ToString(), "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                    ПозицияВБуфере++;
                    if (comBufferGlobal[ПозицияВБуфере] != (Byte)((РелеВСекции[1] & 0x1F) | ((РелеВСекции[0] & 7) << 5)))
                    {
                        MessageBox.Show("Ошибка проверки реле " + РелеВСекции[1].ToString() + " раздела " + Раздел.ToString()
                            + "\r\nожидали " + ((Byte)((РелеВСекции[1] & 0x1F) | ((РелеВСекции[0] & 7) << 5))).ToString() + " получили " + comBufferGlobal[ПозицияВБуфере].ToString(), "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                    ПозицияВБуфере++;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта + "\n\r" + ex.Message, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }


            return true;
        }

        /// <summary>
        /// Writes row 0: the value for key i goes to byte i+4, the remaining bytes up to 52 are
        /// zero, and the row is then read back and compared. Keys must run 1..Count, because a
        /// missing key throws and is reported by the catch.
        /// </summary>
        private bool ЗаписатьРаспределениеШлейфов()
        {
            // Lets the error message show whether the frame had already been sent (" ДА ") or not
            // (" НЕТ ") when an exception occurred.
            bool ПосылалЗапрос = false;

            try
            {
                byte[] comBuffer = new byte[54];
                comBuffer[0] = 0x11;
                comBuffer[1] = 54;
                comBuffer[2] = 0;
                comBuffer[3] = 6;//Запрос записи строки
                comBuffer[4] = 0; //нулевая строка , распределение по разделам
                int iКоличествоШлейфов = ШлейфыПоЗонам.Count;

                for (int i = 1; i < iКоличествоШлейфов + 1; i++)
                {
                    comBuffer[i + 4] = (byte)(ШлейфыПоЗонам[i]);
                }

                for (int i = iКоличествоШлейфов + 5; i < 53; i++)
                {
                    comBuffer[i] = 0;
                }
                comBuffer[53] = КонтрСумма(comBuffer, 53);

                if (!comPort.CtsHolding)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        Thread.Sleep(100);
                        if (comPort.CtsHolding)
                        {
                            break;
                        }
                    }
                    if (!comPort.CtsHolding)
                    {
                        MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                // Pauses 100 ms before and after the write before asking for the row back.
                Thread.Sleep(100);
                ПосылалЗапрос = true;
                comPort.Write(comBuffer, 0, comBuffer.Length);

                Thread.Sleep(100);

                if (!ЗапросСтроки(0))
                {
                    MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                for (int i = 1; i < iКоличествоШлейфов + 1; i++)
                {
                    if (comBufferGlobal[i + 4] != (byte)(ШлейфыПоЗонам[i]))
                    {
                        MessageBox.Show("Ошибка записи распределения ШС по разделам, ШС " + i.ToString(), "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                string ПосылалСтрокуУлезет = " НЕТ";
                if (ПосылалЗапрос)
                {
                    ПосылалСтрокуУлезет = " ДА ";
                }
                MessageBox.Show("Ошибка программы! в записи распределения ШС по разделам " + ПосылалСтрокуУлезет + "\n\r" + ex.Message, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds bytes 0 through ЧислоБайт inclusive as an 8-bit sum with end-around carry: whenever
        /// the running total passes 0xFF, the carry is folded back by adding 1 and keeping the low
        /// byte. Example: 0xF0 + 0x20 = 0x110, which becomes 0x11. Callers pass the index of the
        /// checksum slot while it is still zero, so that slot adds nothing.
        /// </summary>
        byte КонтрСумма(byte[] comBuffer, uint ЧислоБайт)
        {
            uint ТекущаяСумма = 0;
            for (uint i = 0; i <= ЧислоБайт; i++)
            {
                ТекущаяСумма = ТекущаяСумма + comBuffer[i];
                if ((ТекущаяСумма & 0xFF00) != 0)
                    ТекущаяСумма = (ТекущаяСумма + 1) & 0xff;
            }
            return (Byte)ТекущаяСумма;
        }

        /// <summary>
        /// Sends a 6-byte read request (command 7) for row НомерСтроки and waits up to 10 × 100 ms
        /// for at least 54 reply bytes in comBufferGlobal; returns true only when they arrive, and
        /// callers check the content themselves.
        /// </summary>
        bool ЗапросСтроки(Byte НомерСтроки)
        {
            try
            {

                // Reset before sending, so the counter and the buffer hold only the reply to this
                // request.
                УказательВБуфер = 0;
                Array.Clear(comBufferGlobal, 0, 100);

                byte[] comBuffer = new byte[6];

                comBuffer[0] = 0x11;
                comBuffer[1] = 6;
                comBuffer[2] = 0;
                comBuffer[3] = 7;//Запрос чтения строки
                comBuffer[4] = НомерСтроки;
                // Covers bytes 0–4 plus the still-zero slot 5.
                comBuffer[5] = КонтрСумма(comBuffer, 5);

                if (!comPort.CtsHolding)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        Thread.Sleep(100);
                        if (comPort.CtsHolding)
                        {
                            break;
                        }
                    }
                    if (!comPort.CtsHolding)
                    {
                        MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                Thread.Sleep(100);
                comPort.Write(comBuffer, 0, comBuffer.Length);
                for (int i = 0; i < 10; i++)
                {
                    Thread.Sleep(100);
                    // УказательВБуфер is advanced by comPort_DataReceived on another thread; this
                    // loop only polls it.
                    if (УказательВБуфер >= 54)
                    {
                        break;
                    }
                }
                if (УказательВБуфер < 54)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка записи в порт " + ИмяПорта + " " + ex.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Appends the bytes waiting at the port to comBufferGlobal at УказательВБуфер and advances
        /// the counter; a reply may arrive in several chunks, one call each. Any exception is
        /// swallowed and leaves the counter unchanged, so a waiting ЗапросСтроки times out.
        /// </summary>
        private void comPort_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            try
            {

                int bytecounter;
                byte[] buf;
                bytecounter = comPort.BytesToRead;
                buf = new byte[bytecounter];
                comPort.Read(buf, 0, bytecounter);

                Array.Copy(buf, 0, comBufferGlobal, УказательВБуфер, bytecounter);

                УказательВБуфер = УказательВБуфер + (uint)bytecounter;
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Runs after DoWorkHandler returns by any path, success or failure, and closes the dialog.
        /// </summary>
        void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Runs on the worker thread. Opens the port at 9600 baud, 8 data bits, no parity, one stop
        /// bit, with RTS handshake. It then writes rows 0 to 24 in order, reporting progress after
        /// each row; the first failing row closes the port and ends the work, and the success
        /// message appears only after all 25 rows pass.
        /// </summary>
        public void DoWorkHandler(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Allocated before the port opens, so comPort_DataReceived always has a buffer to
            // fill.
            comBufferGlobal = new byte[100];
            try
            {
                if (ИмяПорта == null)
                {
                    MessageBox.Show("Не выбран COM порт для связи!", "Внимание!");
                    return;
                }

                // PortName cannot be changed on an open SerialPort, so an open port is closed
                // first.
                if (comPort.IsOpen) comPort.Close();
                comPort.BaudRate = 9600;
                comPort.DataBits = 8;
                comPort.StopBits = StopBits.One;
                comPort.Parity = Parity.None;
                comPort.PortName = ИмяПорта;
                comPort.Handshake = Handshake.RequestToSend;
                comPort.DtrEnable = true;
                comPort.WriteTimeout = 5000;
                comPort.RtsEnable = true;
                comPort.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка открытия порта " + ИмяПорта + " " + ex.Message, "Внимание!", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Subscribed only after a successful open; every ЗапросСтроки depends on this handler
            // to fill the buffer.
            comPort.DataReceived += new SerialDataReceivedEventHandler(comPort_DataReceived);

            try
            {
                for (int iСекция = 0; iСекция < 25; iСекция++)
                {
                    if (iСекция == 0)
                    {
                        if (!ЗаписатьРаспределениеШлейфов())
                        {
                            comPort.Close();
                            return;
                        }
                    }
                    else
                    {
                        if (!ЗаписатьРаздел(iСекция))
                        {
                            comPort.Close();
                            return;
                        }
                    }
                    // Row n reports n+1, so progress runs from 1 to 25.
                    worker.ReportProgress(iСекция + 1);
                }
                comPort.Close();
            }
            catch (Exception)
            {
                MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            MessageBox.Show("Запись в WELVOVIO-БРУ успешно завершена", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Clears WS_SYSMENU from the window style so the title bar has no close button while
        /// programming runs, then starts the worker; the dialog closes itself in
        /// RunWorkerCompleted.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            this.Title = "Программирование WELVOVIO-БРУ через " + ИмяПорта;

            BackgroundWorker _worker = new BackgroundWorker();
            _worker.DoWork += DoWorkHandler;
            _worker.RunWorkerCompleted += RunWorkerCompleted;
            _worker.WorkerReportsProgress = true;
            // ProgressChanged is raised on the thread that started the worker, so the progress bar
            // is updated on the UI thread.
            _worker.ProgressChanged += (s, e2) =>
                myProgressBar.Value = e2.ProgressPercentage;

            _worker.RunWorkerAsync();
        }
    }
}
