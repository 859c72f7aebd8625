// Stand-in for the WELVOVIO relay unit (БРУ) on a serial port, so that writing to the unit
// (Dialogs/DeviceProgramm), reading from it (BRU.ЗагрузкаИзПрибора) and simulating a loop
// (Razdel.Check_Data, Common/ReleOn) can run without it. It keeps the unit's 25 rows in memory
// and answers the frames that the program sends. Run it on one end of a virtual null-modem pair,
// with the program on the other:  dotnet run --project stubs/BruDevice -- PORT
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace BruDevice
{
    class Program
    {
        /// <summary>
        /// Row 0: the section of each loop; rows 1..24: two bytes for each relay of a section.
        /// </summary>
        static readonly byte[][] Строки = new byte[25][];

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project stubs/BruDevice -- PORT");
                return 2;
            }
            for (int i = 0; i < Строки.Length; i++) Строки[i] = new byte[48];

            // The program's own settings; with RequestToSend the driver raises RTS, which the
            // program reads as CTS on the other end.
            SerialPort comPort = new SerialPort(args[0], 9600, Parity.None, 8, StopBits.One);
            comPort.Handshake = Handshake.RequestToSend;
            comPort.Open();
            Console.WriteLine("БРУ на порту " + comPort.PortName);

            List<byte> Кадр = new List<byte>();
            while (true)
            {
                Кадр.Add((byte)comPort.ReadByte());
                // Every frame starts with 0x11 and its length.
                if (Кадр[0] != 0x11) { Кадр.Clear(); continue; }
                if (Кадр.Count < 2 || Кадр.Count < Кадр[1]) continue;
                Ответить(comPort, Кадр.ToArray());
                Кадр.Clear();
            }
        }

        /// <summary>
        /// Frame: 0x11, length, 0, command, row, data. Command 6 stores a row, 7 reads it back,
        /// 5 triggers a loop test.
        /// </summary>
        static void Ответить(SerialPort comPort, byte[] Кадр)
        {
            byte Команда = Кадр.Length > 3 ? Кадр[3] : (byte)0;
            if (Команда == 5 && Кадр.Length >= 8)
            {
                // Bytes 4..6 hold one bit, for loops 1..24, or none, which clears the test.
                int Шлейф = 0;
                for (int i = 0; i < 24; i++)
                    if ((Кадр[4 + i / 8] & (1 << (i % 8))) != 0) Шлейф = i + 1;
                Console.WriteLine(Шлейф > 0 ? "команда 5, тест шлейфа " + Шлейф : "команда 5, тест снят");
                return;
            }
            if (Кадр.Length < 5 || Кадр[4] >= Строки.Length)
            {
                Console.WriteLine("неизвестный кадр: " + BitConverter.ToString(Кадр));
                return;
            }
            byte НомерСтроки = Кадр[4];
            if (Команда == 6 && Кадр.Length >= 54)
            {
                Array.Copy(Кадр, 5, Строки[НомерСтроки], 0, 48);
                Console.WriteLine("команда 6, строка " + НомерСтроки);
            }
            else if (Команда == 7)
            {
                byte[] comBuffer = new byte[54];
                comBuffer[0] = 0x11;
                comBuffer[1] = 54;
                comBuffer[2] = 0;
                comBuffer[3] = 7;
                comBuffer[4] = НомерСтроки;
                Array.Copy(Строки[НомерСтроки], 0, comBuffer, 5, 48);
                comBuffer[53] = КонтрСумма(comBuffer, 52);
                comPort.Write(comBuffer, 0, comBuffer.Length);
                Console.WriteLine("команда 7, строка " + НомерСтроки);
            }
            else
            {
                Console.WriteLine("неизвестный кадр: " + BitConverter.ToString(Кадр));
            }
        }

        /// <summary>
        /// As DeviceProgramm.КонтрСумма: bytes 0..ЧислоБайт summed, a carry out of the low byte
        /// folded back in as +1.
        /// </summary>
        static byte КонтрСумма(byte[] comBuffer, int ЧислоБайт)
        {
            uint ТекущаяСумма = 0;
            for (int i = 0; i <= ЧислоБайт; i++)
            {
                ТекущаяСумма = ТекущаяСумма + comBuffer[i];
                if ((ТекущаяСумма & 0xFF00) != 0)
                    ТекущаяСумма = (ТекущаяСумма + 1) & 0xff;
            }
            return (byte)ТекущаяСумма;
        }
    }
}
