/*
 * Runs each utility command in-process against the stub board on port 5, address 81, and checks
 * the printed text, the exit code and any CSV files written to the fixture directory. xUnit builds
 * a new class instance for every test, so the constructor resets the board first. Because of this,
 * watchdog state, field values and the action code left by one test do not reach the next. Tests
 * that change the registration or the address restore them before returning, because the other
 * tests assume an empty registry and address 81.
 */
using System.IO;
using Sydevia.Devices.Common;
using Sydevia.Devices.CrossBoardAccessLib;
using Sydevia.Devices.CrossBoardLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Команды CrossBoardUtil (P1-P16) против заглушки платы на COM5 (адрес 81)
    /// </summary>
    [Collection("Board")]
    public class ProgramTests
    {
        private readonly BoardFixture _board;

        public ProgramTests(BoardFixture board)
        {
            _board = board;
            // Run asserts exit code 0, so a board that does not respond fails every test here.
            BoardFixture.Run("/d5", "-r");
        }

        private static DeviceConnectionParams Board5
        {
            // A new parameter object is returned on each access: port 5, the driver's default baud
            // rate and address 81.
            get { return new DeviceConnectionParams(5, DrvCrossBoard.DefaultBaudRate, 81); }
        }

        [Fact]
        public void P1_ListsRegisteredDevices()
        {
            int exitCode;
            Assert.Contains("Нет зарегистрированных устройств.", BoardFixture.Run(out exitCode));
            Assert.Equal(9897, exitCode);

            // The registration is deleted again so that P3 and P15 find an empty registry.
            CrossBoardAccess.Create(Board5).SaveCurrentSettings();
            Assert.Contains("COM5 адрес: 81", BoardFixture.Run());
            new DrvCrossBoard(Board5).DeleteCurrentSettings();
        }

        [Fact]
        public void P2_Usage()
        {
            Assert.Contains("Утилита командной строки для управления кросс-платой.", BoardFixture.Run("/?"));
            Assert.Contains("--package=<сырые байты>", BoardFixture.Run("--help"));
        }

        [Fact]
        public void P3_FindsAndSavesBoard()
        {
            // The search asks for address 81 on ports up to 0 and finds the second stub on port 0;
            // -save registers what was found.
            string output = BoardFixture.Run("/f", "--da=81", "--endport=0", "-save");
            Assert.Contains("Адрес: 81", output);
            DeviceConnectionParams saved = Assert.Single(DrvCrossBoard.GetRegisteredDevices());
            Assert.Equal(0, saved.PortNumber);
            Assert.Equal(81, saved.DeviceAddress);
            new DrvCrossBoard(saved).DeleteCurrentSettings();

            int exitCode;
            Assert.Contains("Устройств не обнаружено", BoardFixture.Run(out exitCode, "/f", "--da=82", "--endport=0"));
            Assert.Equal(9899, exitCode);
        }

        [Fact]
        public void P4_DeviceInfo()
        {
            Assert.Equal("Cross_CUBE;firmware: 2.5(15-3-24);protocol:1.0;type:1;subtype:1;serial:0001E240",
                BoardFixture.Run("/d5", "-di").Trim());
        }

        [Fact]
        public void P5_StateWithCsv()
        {
            // The CSV lands in the working directory, which the fixture set to Dir.
            string output = BoardFixture.Run("/d5", "-st", "--csv=state.csv");
            Assert.Contains("Состояние устройства: Готово к работе", output);
            Assert.Contains("Датчик 1: да", output);
            Assert.Contains("Датчик 2: нет", output);
            Assert.Contains("Подтверждение (ACK): да", output);
            Assert.Contains("Состояние WD: Отключен", output);
            string csv = File.ReadAllText(Path.Combine(_board.Dir, "state.csv"));
            Assert.Contains("SENSOR3;1\n", csv);
            Assert.Contains("SENSOR4;0\n", csv);
            Assert.Contains("ACTIONS;0\n", csv);
        }

        [Fact]
        public void P6_SettingsTable()
        {
            string output = BoardFixture.Run("/d5", "-dt", "--csv=table.csv");
            Assert.Contains("Имя устройства (0): Кросс-плата", output);
            Assert.Contains("Таймаут Watch Dog, с (1): 60", output);
            Assert.Contains("Длительность нажатия кнопки, мс (2): 500", output);
            Assert.Contains("Яркость индикации (3): 5", output);
            Assert.Contains("Таймаут Watch Dog, с (1);60", File.ReadAllText(Path.Combine(_board.Dir, "table.csv")));
        }

        [Fact]
        public void P7_WritesEachFieldType()
        {
            // Covers a string field, an integer field, a negative value and a small value, then
            // reads the whole table to confirm each was stored.
            Assert.Contains("Поле записано", BoardFixture.Run("/d5", "-wt", "--field=0", "--value=Шлагбаум"));
            BoardFixture.Run("/d5", "-wt", "--field=1", "--value=120");
            BoardFixture.Run("/d5", "-wt", "--field=2", "--value=-7");
            BoardFixture.Run("/d5", "-wt", "--field=3", "--value=9");
            string output = BoardFixture.Run("/d5", "-dt");
            Assert.Contains("Имя устройства (0): Шлагбаум", output);
            Assert.Contains("Таймаут Watch Dog, с (1): 120", output);
            Assert.Contains("Длительность нажатия кнопки, мс (2): -7", output);
            Assert.Contains("Яркость индикации (3): 9", output);
        }

        [Fact]
        public void P8_ReadsField()
        {
            Assert.Contains("Значение поля - 500", BoardFixture.Run("/d5", "-rf", "--field=2", "--csv=field.csv"));
            // The CSV for a single field holds only the value, with no line break.
            Assert.Equal("500", File.ReadAllText(Path.Combine(_board.Dir, "field.csv")));
        }

        [Fact]
        public void P9_ResetsTable()
        {
            BoardFixture.Run("/d5", "-wt", "--field=1", "--value=7");
            // The field is changed first, so seeing the default 60 afterwards proves the reset
            // happened.
            Assert.Contains("Таблица заполнена значениями по умолчанию", BoardFixture.Run("/d5", "-rt"));
            Assert.Contains("Значение поля - 60", BoardFixture.Run("/d5", "-rf", "--field=1"));
        }

        [Fact]
        public void P10_ResetsBoard()
        {
            // Watchdog and action code are set first, so -r has to clear both.
            BoardFixture.Run("/d5", "-swd", "--state=on");
            BoardFixture.Run("/d5", "-pcb", "--button=Rst");
            Assert.Contains("Устройство сброшено", BoardFixture.Run("/d5", "-r"));
            string state = BoardFixture.Run("/d5", "-st");
            Assert.Contains("Состояние WD: Отключен", state);
            Assert.Contains("Код действия: 0", state);
        }

        [Fact]
        public void P11_PressesButton()
        {
            Assert.Contains("Нажата кнопка - Перезагрузить ПК", BoardFixture.Run("/d5", "-pcb", "--button=reboot"));
            string state = BoardFixture.Run("/d5", "-st");
            Assert.Contains("Наличие действий: да", state);
            Assert.Contains("Код действия: 2", state);
        }

        [Fact]
        public void P12_PcLock()
        {
            Assert.Contains("Блокировка отключения ПК - включена", BoardFixture.Run("/d5", "-spc", "--state=on"));
            Assert.Contains("Блокировка отключения ПК - отключена", BoardFixture.Run("/d5", "-spc", "--state=off"));
        }

        [Fact]
        public void P13_WatchDog()
        {
            Assert.Contains("Watch Dog включен", BoardFixture.Run("/d5", "-swd", "--state=on"));
            Assert.Contains("Состояние WD: Включен", BoardFixture.Run("/d5", "-st"));
        }

        [Fact]
        public void P14_ChangesAddress()
        {
            // The address is set back to 81 at the end, because every later test, and the
            // constructor's reset, talks to 81.
            Assert.Contains("Адрес устройства изменен", BoardFixture.Run("/d5", "-cda", "--newda=90"));
            Assert.StartsWith("Cross_CUBE", BoardFixture.Run("/d5", "--da=90", "-di"));
            BoardFixture.Run("/d5", "--da=90", "-cda", "--newda=81");
        }

        [Fact]
        public void P15_DeletesRegistration()
        {
            CrossBoardAccess.Create(Board5).SaveCurrentSettings();
            Assert.Contains("Регистрация устройства удалена", BoardFixture.Run("/d5", "-delete"));
            Assert.Empty(DrvCrossBoard.GetRegisteredDevices());
        }

        [Fact]
        public void P16_SendsRawPackage()
        {
            // The last byte of each package equals the XOR of the bytes before it: 02^51^01^FC =
            // AE, and 02^51^00 = 53.
            Assert.StartsWith("02 51 19 FC 00 01 01 01 00 02 05 0F 03 18 00 01 E2 40 43 72 6F 73 73 5F 43 55 42 45 17",
                BoardFixture.Run("/s5", "--package=02 51 01 FC AE"));
            // кадр без команды (LEN 0): плата молчит, программа сообщает об отсутствии ответа, плата работает дальше
            int exitCode;
            Assert.Contains("Устройство не отвечает", BoardFixture.Run(out exitCode, "/s5", "--package=02 51 00 53"));
            Assert.Equal(9900, exitCode);
            Assert.StartsWith("Cross_CUBE", BoardFixture.Run("/d5", "-di"));
        }

        [Theory]
        [InlineData("Отсутствуют обязательные параметры --value=... и --field=...", "-wt", "--field=1")]
        [InlineData("Не указан параметр --field", "-rf")]
        [InlineData("Недопустимое значение параметра --field", "-rf", "--field=abc")]
        [InlineData("Не указан параметр --state", "-swd")]
        [InlineData("Не указан параметр --state", "-spc")]
        [InlineData("Не указан параметр --button", "-pcb")]
        [InlineData("Не задано значение параметра --newda", "-cda")]
        [InlineData("Недопустимое значение параметра --button", "-pcb", "--button=HALT")]
        public void MissingOrBadParameter(string message, params string[] args)
        {
            // "/d5" is put in front of each case, so that only the command and its parameters
            // vary; every case expects the same exit code, 9999.
            string[] full = new string[args.Length + 1];
            full[0] = "/d5";
            args.CopyTo(full, 1);
            int exitCode;
            Assert.Contains(message, BoardFixture.Run(out exitCode, full));
            Assert.Equal(9999, exitCode);
        }

        [Fact]
        public void BadAddressIsReportedAndDefaultUsed()
        {
            int exitCode;
            // The bad address is reported, but the command still runs with the default address and
            // prints the device info, while the exit code stays 9999.
            string output = BoardFixture.Run(out exitCode, "/d5", "--da=abc", "-di");
            Assert.Contains("Недопустимое значение параметра --da", output);
            Assert.Contains("Cross_CUBE", output);
            Assert.Equal(9999, exitCode);
        }

        [Fact]
        public void BoardRefusesField()
        {
            int exitCode;
            // The code 2 comes from the board's refusal, not from the utility's own 99xx codes.
            Assert.Contains("Нет такой таблицы, строки или поля", BoardFixture.Run(out exitCode, "/d5", "-rf", "--field=9"));
            Assert.Equal(2, exitCode);
        }

        [Fact]
        public void SilentBoardGivesDriverException()
        {
            int exitCode;
            // No board answers at address 3, so the driver times out and the exit code is 9900.
            Assert.Contains("Устройство не отвечает", BoardFixture.Run(out exitCode, "/d5", "--da=3", "-di"));
            Assert.Equal(9900, exitCode);
        }

        [Fact]
        public void DeviceCommandNeedsPort()
        {
            int exitCode;
            // A bare "/d" without a port number and "/d5" without a command fail with separate
            // codes (9991 and 9992).
            Assert.Contains("В команде /d необходимо указать номер порта (/d20)", BoardFixture.Run(out exitCode, "/d", "-di"));
            Assert.Equal(9991, exitCode);
            Assert.Contains("Неизвестная команда устройства", BoardFixture.Run(out exitCode, "/d5"));
            Assert.Equal(9992, exitCode);
        }
    }
}
