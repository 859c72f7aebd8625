/*
 * Drives a relay device over a serial port using short framed packets. Each frame starts with
 * 0x11, a length byte, 0x00 and a command byte, and ends with an additive checksum from
 * КонтрСумма. ОткрытьПорт sets up and opens the port, allocates comBufferGlobal and attaches
 * comPort_DataReceived, which appends each incoming chunk to comBufferGlobal at the shared counter
 * УказательВБуфер. ЗапросСтроки sends command 7 and polls that counter until a full 0x36-byte
 * reply has arrived, and ПроверитьРаздел and ПроверитьРаспределениеШлейфов use it to read a row
 * and compare it byte by byte with expected values. ТестСрабатыванияШлейфа reopens the port, sends
 * one frame with 0x05 in its command byte, then closes the port again.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Threading;

namespace BRU_Config.Common
{
    class ReleOn
    {
        // COM порт для связи с прибором
        private SerialPort comPort;
        /// <summary>
        /// Receive buffer of 100 bytes, recreated on every ОткрытьПорт call. It is filled from
        /// index 0 by comPort_DataReceived and read by the checking methods after ЗапросСтроки.
        /// </summary>
        public byte[] comBufferGlobal;
        /// <summary>
        /// Count of bytes stored in comBufferGlobal so far. The receive handler writes it on the
        /// serial port's event thread, and ЗапросСтроки polls it after resetting it to 0 before
        /// each request.
        /// </summary>
        private uint УказательВБуфер;
        string ИмяПорта;
        /// <summary>
        /// Eight-byte test frame kept between calls. Bytes 0–3 are fixed in the constructor, bytes
        /// 4–6 carry the loop bit mask and byte 7 the checksum.
        /// </summary>
        private byte[] comBuffer;
        public ReleOn(string _ИмяПорта)
        {            
            ИмяПорта = _ИмяПорта;
            comPort = new SerialPort();
            comBuffer = new byte[8];
            Array.Clear(comBuffer, 0, 8);
                comBuffer[0] = (byte)(0x11);
            comBuffer[1] = (byte)(0x08);
            comBuffer[2] = (byte)(0x00);
            comBuffer[3] = (byte)(0x05);//зона тест

        }
        // Активация порта для связи
        public bool ОткрытьПорт()
        {
            // Recreating the buffer here drops any previous reply. Methods that read
            // comBufferGlobal depend on this allocation having happened.
            comBufferGlobal = new byte[100];
            // Поиск порта если он не открыт            
            if (ИмяПорта == "" || ИмяПорта == null)
            {
                MessageBox.Show("Не выбран COM порт для связи!", "Внимание!");
                return false;
            }
            try
            {
                // Closing first means the settings below are applied to a fresh open, even when an
                // earlier call left the port open.
                if (comPort.IsOpen)
                {
                    // Если порт открыт и имя с требуемым         
                    comPort.Close();
                   }
                // fill port settings
                comPort.BaudRate = 9600;
                comPort.DataBits = 8;
                comPort.StopBits = StopBits.One;
                comPort.Parity = Parity.None;
                comPort.PortName = ИмяПорта;
                // With RTS handshaking, the sending methods check CtsHolding to see whether the
                // device is ready before they write.
                comPort.Handshake = Handshake.RequestToSend; 
                comPort.DtrEnable = true;
                comPort.WriteTimeout = 5000;
                comPort.Open();
            }
            catch (Exception e)
            {
                MessageBox.Show("Ошибка открытия порта " + ИмяПорта + " " + e.Message, "Внимание!",
                     MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            // Removing the handler before adding it keeps exactly one subscription, even though
            // ОткрытьПорт runs again for every test.
            comPort.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(comPort_DataReceived);
            comPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(comPort_DataReceived);
            return true;
        }
        // Тестовое срабатывание канала одного из шлейфов
        public bool ТестСрабатыванияШлейфа(int НомерШлейфа)
        {
            try
            {
                if (!ОткрытьПорт())
                    return false;
                // Clears bytes 4–6 so that only the bit for the requested loop is set.
                Array.Clear(comBuffer, 4, 3);
                // Loops 1–24 map to one bit across bytes 4–6. For example, loop 10 falls in the
                // second range and sets byte 5 to 1 << 1 = 0x02. A number outside 1–24 leaves all
                // three bytes zero, and the frame is still sent.
                if (НомерШлейфа > 0 && НомерШлейфа < 9)
                    comBuffer[4] = (byte)(1 << (НомерШлейфа - 1));
                if (НомерШлейфа >= 9 && НомерШлейфа < 17)
                    comBuffer[5] = (byte)(1 << (НомерШлейфа - 9));
                if (НомерШлейфа >= 17 && НомерШлейфа < 25)
                    comBuffer[6] = (byte)(1 << (НомерШлейфа - 17));
                // Sums bytes 0–6. For loop 10 that is 0x11 + 0x08 + 0x05 + 0x02 = 0x20, which is
                // stored in byte 7.
                comBuffer[7] = КонтрСумма(comBuffer, 6);

                if (!comPort.CtsHolding)
                {
                        // Polls CTS up to five times at 100 ms intervals, giving the device about
                        // half a second to become ready.
                        for(int i=0;i<5;i++)
                        {
                            Thread.Sleep(100);
                            if(comPort.CtsHolding)
                                break;
                        }
                    if (!comPort.CtsHolding)
                    {
                        MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта, "Ошибка!",
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                        comPort.Close();
                        return false;
                    }

                }
                comPort.Write(comBuffer, 0, comBuffer.Length);
                // The port is closed after every test, so a later ЗапросСтроки needs ОткрытьПорт
                // to be called again first.
                comPort.Close();
                comBuffer[4] = 0;
                comBuffer[5] = 0;
                comBuffer[6] = 0;
            }
            catch (Exception er)
            {
                MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта, "Ошибка!",
                MessageBoxButton.OK, MessageBoxImage.Hand);
                ЗакрытьПорт();
                return false;
            }
            return true;
        }
        // Закрытие порта для связи
        private void ЗакрытьПорт()
        {
            try
            {
                comPort.Close();
            }
            catch (Exception er)
            {
            }
        }
        // Закрытие порта для связи
        public void Close()
        {
            try
            {
                comPort.Close();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Adds bytes 0 through ЧислоБайт inclusive, wrapping modulo 256 through the byte cast.
        /// Callers pass the index of the checksum slot itself, which is still zero at that point,
        /// so it does not change the sum.
        /// </summary>
        private byte КонтрСумма(byte[] comBuffer, uint ЧислоБайт)
        {
            byte КонтроляСумма = 0;
            for (uint i = 0; i <= ЧислоБайт; i++)
            {
                КонтроляСумма = (byte)(КонтроляСумма + comBuffer[i]);
                if ((0xFF00 & (uint)КонтроляСумма) != 0)
                {
                    КонтроляСумма = (byte)(0xFF & КонтроляСумма++);
                };
            }
            return КонтроляСумма;
        }
       
        // выполняет запрос на чтение строки из устройства с заранее настроенного COM порта строка данных - номер строки.        
        // буфер comBufferGlobal
        public bool ЗапросСтроки(byte НомерСтроки)
        {       
            //0x11 0x6 0x0 0x7 0x00 0x05
            try
            {
                // Resets the shared fill counter before writing, so the wait below counts only
                // bytes of this reply.
                УказательВБуфер = 0;
                Array.Clear(comBufferGlobal, 0, 100);
                byte[] LocalComBuffer = new byte[5 + 1];            
                // подготовка буфера запроса
                LocalComBuffer[0] = 0x11;
                // The length byte counts the whole six-byte frame, checksum included.
                LocalComBuffer[1] = (byte)(0x00 +5+1); //  Число байт в запросе
                LocalComBuffer[2] = 0x00;
                LocalComBuffer[3] = (byte)(0x00 + 7); // CMD 7 - 
                LocalComBuffer[4] = НомерСтроки;// Номер считываемой строки
                LocalComBuffer[5] = КонтрСумма(LocalComBuffer, 5);
                // Проверим , что порт не занят и прибор готов к обмену
                if (!comPort.CtsHolding)
                {
                    // Uses the same half-second CTS wait as ТестСрабатыванияШлейфа. CtsHolding
                    // needs an open port, so ОткрытьПорт must have run before this method;
                    // otherwise the resulting exception lands in the catch below.
                    for (int i = 0; i < 5; i++)
                    {
                        Thread.Sleep(100);
                        if (comPort.CtsHolding)
                            break;
                    }
                    if (!comPort.CtsHolding)
                    {
                        MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта, "Ошибка!",
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }

                }
                Thread.Sleep(100);  
                comPort.Write(LocalComBuffer, 0, LocalComBuffer.Length);
                // Waits up to ten times 100 ms for the receive handler to collect at least 0x36
                // (54) bytes, the size of a full row reply. If fewer arrive, the method returns
                // false without showing a message, unlike the CTS timeout.
                for(int i=0;i<10;i++)
                {
                    Thread.Sleep(100);
                    if (УказательВБуфер >= 0x36)
                        break;
                }

                if (УказательВБуфер < 0x36)
                    return false;
            }
            catch (Exception er)
            {
                MessageBox.Show("Ошибка записи в порт " + ИмяПорта + " " + er.Message, "Внимание!",
                 MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            return true;
        }
        // обработчик прерывания чтения из порта. Записывает в глобальный буфер из чего бы не была
        // прочитана информация с порта.
        private void comPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Reads only what is buffered right now. A reply may arrive over several events,
                // and each chunk is appended after the previous one at УказательВБуфер.
                int x = comPort.BytesToRead;
                byte[] InternalBuffer = new byte[x];
                comPort.Read(InternalBuffer, 0, x);
                // If a chunk would run past the 100-byte buffer, Array.Copy throws and the empty
                // catch discards that chunk. Those bytes have already been read from the port.
                Array.Copy(InternalBuffer, 0, comBufferGlobal, УказательВБуфер, x);
                УказательВБуфер += (uint)x;
            }
            catch (Exception er)
            {
            }

        }
        // проверoчка одной строки- можно использовать для прямой записи строки
        public bool ПроверитьРаздел(int Раздел, List<List<int>> Запись)
        {
            byte[] Буфер;
            uint УказательВБуфере;
            // Builds a frame of 0x36 bytes: a header with 0x06 in the command byte and the section
            // number, then two bytes per row from offset 5, with the checksum in the last byte.
            Буфер = new byte[0x36];
            Array.Clear(Буфер, 0, 0x36);
            Буфер[0] = 0x11;
            Буфер[1] = (byte)0x36;
            Буфер[2] = 0x00;
            Буфер[3] = 0x06;
            Буфер[4] = (byte)Раздел;
            try
            {
                УказательВБуфере = 0x05;
                // Packs each row into two bytes. The first is Строка[0] >> 3; the second holds the
                // low 3 bits of Строка[0] in its top bits and the low 5 bits of Строка[1] below
                // them. For Строка[0] = 43 and Строка[1] = 0x11 this gives 0x05 and 0x60 | 0x11 =
                // 0x71. The space before the checksum fits 24 rows; more would index past the
                // array and end in the catch.
                foreach (List<int> Строка in Запись)
                {
                    Буфер[УказательВБуфере] = (byte)((Строка[0] >> 3) & 0xff);
                    УказательВБуфере++;
                    Буфер[УказательВБуфере] = (byte)((Строка[1] & 0x1f) | ((Строка[0] & 7) << 5));
                    УказательВБуфере++;
                }

                Буфер[0x36 - 1] = КонтрСумма(Буфер, (0x36 - 1));
                УказательВБуфер = 0;
                // Reads the same section back from the device; ЗапросСтроки resets the fill
                // counter itself.
                if (!ЗапросСтроки((byte)Раздел))
                {
                    MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта, "Ошибка!",
                       MessageBoxButton.OK, MessageBoxImage.Hand);                
                   return false;
                }
                
                УказательВБуфере = 0x05;
                // Compares the reply from offset 5 using the same packing, checking only the rows
                // in Запись. The first mismatch returns false.
                foreach (List<int> Строка in Запись)
                {
                    if (comBufferGlobal[УказательВБуфере] != (byte)((Строка[0] >> 3) & 0xff))
                        return false;
                    УказательВБуфере++;
                    if (comBufferGlobal[УказательВБуфере] != (byte)((Строка[1] & 0x1f) | ((Строка[0] & 7) << 5)))
                        return false;
                    УказательВБуфере++;
                }
            }
            catch (Exception er)
            {
                MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта, "Ошибка!",
                        MessageBoxButton.OK, MessageBoxImage.Hand);      
                return false;
            }
            return true;
        }
        public bool ПроверитьРаспределениеШлейфов(Dictionary<int, int> ШлейфыПоЗонам)
        {
            try
            {
                byte[] Буфер;
                int Counter;
                Буфер = new byte[0x36];
                Буфер[0] = 0x11;
                Буфер[1] = (byte)0x36;
                Буфер[2] = 0x00;
                Буфер[3] = 0x06;
                Буфер[4] = 0;
                // Keys are looked up as 1..Count, so the dictionary must hold exactly those keys;
                // a missing one throws KeyNotFoundException and ends in the catch. The value for
                // key i goes to byte i + 4, truncated to 8 bits.
                Counter = ШлейфыПоЗонам.Count;
                for (int i = 1; i <= Counter; i++)
                {
                    Буфер[i + 4] = (byte)ШлейфыПоЗонам[i];
                }
                for (int i = 0x36 - 1 - Counter; i < 0x36 - 1; i++)
                {
                    Буфер[i] = 0;
                }
                Буфер[0x36 - 1] = КонтрСумма(Буфер, (0x36 - 1));
                // Row 0 holds the loop-to-zone table, and its bytes from offset 5 are compared
                // with the dictionary values.
                if (!ЗапросСтроки(0))
                {
                    MessageBox.Show("Нет готовности устройства на порту " + ИмяПорта, "Ошибка!",
                        MessageBoxButton.OK, MessageBoxImage.Hand);      
                    return false;
                }

                for (int i = 1; i <= Counter; i++)
                {
                    if (comBufferGlobal[i + 4] != (byte)ШлейфыПоЗонам[i])
                        return false;
                }
            }
            catch (Exception er)
            {
                MessageBox.Show("Ошибка программы! Нет готовности устройства на порту " + ИмяПорта, "Ошибка!",
              MessageBoxButton.OK, MessageBoxImage.Hand);                      
                return false;
            }
            return true;

        }
    }
}
