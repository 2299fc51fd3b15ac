/*
 * A command-line tool that drives cross-board devices over serial ports through an access library,
 * running exactly one action per run. Main makes a single pass over the arguments. Each argument
 * can set the top-level command, set the device subcommand, set the save flag, or add an
 * already-converted value to the CommandData dictionary under a fixed key. After all arguments are
 * read, a switch on the command does one of five things: list registered devices, scan ports and
 * addresses, send raw bytes, print help, or open one device and dispatch the subcommand to it.
 * Device calls are checked through the ICrossBoard's LastResult, and failures are passed to
 * ShowError, which reads the driver exception and device error code the object kept. Results go to
 * the console and to Environment.ExitCode, and any exception not handled nearer its source ends in
 * Main's outer catch with exit code 9991.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Data;
using System.Text;
using System.IO;

using Sydevia.Devices.CrossBoardAccessLib;
using Sydevia.Devices.CrossBoardLib;
using Sydevia.Devices.Common;



namespace CrossBoardUtil
{
    /// <summary>
    /// Holds the whole tool as static members. Main is the entry point, and Usage, ShowError and
    /// BinaryToString are helpers that only Main calls.
    /// </summary>
    class Program
    {

        /// <summary>
        /// Top-level action chosen from the arguments. Main starts with REGDEVICES, so a run with
        /// no recognised command lists registered devices. A later command argument overwrites an
        /// earlier one, so only the last of /f, /d, /s, /? or --help takes effect.
        /// </summary>
        private enum Command{
            REGDEVICES,
            FINDDEVICES,
            GETDEVICE,
            SEND,
            HELP
        }

        /// <summary>
        /// Action run against the single device opened by /d. Only the GETDEVICE branch reads it,
        /// so with any other command a subcommand argument is parsed and then ignored. NONE is the
        /// starting value and falls into the error branch of the device dispatch.
        /// </summary>
        private enum SubCommand{
            NONE,
            INFO,
            STATE,
            TABLE,
            WRITETABLE,
            RESETTABLE,
            RESET,
            SETPC,
            SETWD,
            PRESSPCBUTTON,
            CHANGEDEVICEADDRESS,
            DELETE,
            READFIELD
        }


        /// <summary>
        /// Prints the Russian help text and nothing else. It leaves the exit code untouched and is
        /// reached only through /? or --help. Its option list describes the parsing in Main, so
        /// both need changing together when a switch is added or renamed.
        /// </summary>
        private static void Usage(){
            Console.WriteLine("Утилита командной строки для управления кросс-платой.");
            Console.WriteLine("Запуск без параметров отображает список зарегистрированных устройств на компьютере.");
            Console.WriteLine("\t/f - найти устройства кросс-платы на данном компьютере");
            Console.WriteLine("\t\t-save - сохранить найденные устройства в реестре");
            Console.WriteLine("\t\t--da=<адрес устройства> - искать устройства только с адресом, заданным параметром");
            Console.WriteLine("\t\t--startport=<номер порта> - искать устройства начиная с заданного порта");
            Console.WriteLine("\t\t--endport=<номер порта> - искать устройства до заданного порта");
            Console.WriteLine("\t\t--startaddress=<адрес устройства> - искать устройства начиная с заданного адреса");
            Console.WriteLine("\t\t--endaddress=<адрес устройства> - искать устройства до заданного адреса");
            Console.WriteLine("\t/d<номер порта> - Дать команду кросс-плате на указанном порту");
            Console.WriteLine("\t\t--da=<адрес устройства> - Адрес устройства");
            Console.WriteLine("\t\t-di - Вывести на экран информацию об устройстве");
            Console.WriteLine("\t\t-st - Вывести на экран расширенный статус устройства");
            Console.WriteLine("\t\t\t--csv=<имя файла> - Сохранить вывод в файл");
            Console.WriteLine("\t\t-dt - Вывести на экран таблицу настроек устройства");
            Console.WriteLine("\t\t\t--csv=<имя файла> - Сохранить вывод в файл");
            Console.WriteLine("\t\t-wt - Записать настройку в таблицу");
            Console.WriteLine("\t\t\t--field=<номер поля> - Номер поля для записи (в выводе командой -dt находится в скобках после названия поля)");
            Console.WriteLine("\t\t\t--value=<значение> - Значение для записи в поле таблицы");
            Console.WriteLine("\t\t-rt - Инициализация настроек начальными значениями");
            Console.WriteLine("\t\t-r - Полный сброс устройства");
            Console.WriteLine("\t\t-pcb - Управлением кнопками");
            Console.WriteLine("\t\t\t--button=<кнопка>- Тип кнопки (OFF - выключить ПК,REBOOT - перезагрузить ПК,Pwr - нажать кнопку Pwr,Rst- нажать кнопку Rst");
            Console.WriteLine("\t\t-spc - Блокировка отключения ПК");
            Console.WriteLine("\t\t\t--state=<значение>- on - включить блокировку off - отключить блокировку");
            Console.WriteLine("\t\t-swd - Управление Watch Dog");
            Console.WriteLine("\t\t\t--state=<значение>- on - включить off - отключить");
            Console.WriteLine("\t\t-rf - Чтение значение поля");
            Console.WriteLine("\t\t\t--field=<значение>- номер поля");
            Console.WriteLine("\t\t\t--csv=<имя файла> - Сохранить вывод в файл");
            Console.WriteLine("\t\t-cda - Сменить адрес устройства");
            Console.WriteLine("\t\t\t--newda=<значение>- адрес устройства");
            Console.WriteLine("\t\t-delete - Удалить устройство из реестра");
            Console.WriteLine("\t/s<номер порта> - Послать сырые байты в порт");
            Console.WriteLine("\t\t--package=<сырые байты> - Сырые байты");
        }

        /// <summary>
        /// Reports why the last call on a device object failed, reading the state the ICrossBoard
        /// keeps after a call whose LastResult is false. A driver exception is printed and sets
        /// exit code 9900. A non-zero device error code then prints its description and overwrites
        /// the exit code with that device code, so when both are present the device code wins. If
        /// neither is set, nothing is printed and the exit code stays as it was.
        /// </summary>
        static void ShowError(ICrossBoard ic)
        {

            if (ic.DriverException != null)
            {
                string message = ic.DriverException.Message;
                if (ic.DriverException.InnerException != null)
                {
                    // The inner exception's message is appended after a colon, giving "outer:
                    // inner" on one line, so the cause wrapped by the driver is not lost.
                    message += ": " + ic.DriverException.InnerException.Message;
                }
                System.Environment.ExitCode = 9900;
                Console.WriteLine(message);
            }


            // Checked independently of the driver exception, so both messages can appear for one
            // failed call.
            if (ic.DeviceErrorCode != 0)
            {

                // The device's own error number becomes the process exit code, letting scripts
                // tell device errors apart from the 99xx codes this tool sets itself.
                System.Environment.ExitCode = ic.DeviceErrorCode;
                Console.WriteLine(ic.DeviceErrorCodeDescription);

            }


        }
        /// <summary>
        /// Turns a byte array into uppercase hexadecimal with two digits per byte and no separator.
        /// For example, {0x0A, 0xFF, 0x03} becomes "0AFF03", and an empty array gives an empty
        /// string. Main uses it only for the serial number in the -di output.
        /// </summary>
        public static string BinaryToString(byte[] data)
        {
            string ret = "";

            foreach (byte b in data)
            {
                // "X2" pads to two digits, so 0x05 becomes "05" rather than "5", and the bytes
                // keep their array order.
                ret += b.ToString("X2");

            }

            return ret;
        }

        /// <summary>
        /// Runs in two phases: one pass over args that only records what was asked, then one switch
        /// that performs it. Options can appear in any order and after the command because nothing
        /// touches a device until every argument is read. The outcome is reported through the
        /// console and Environment.ExitCode.
        /// </summary>
        static void Main(string[] args)
        {

            // Every exception not handled closer to its source ends in the catch at the bottom
            // with exit code 9991. This includes the throws for a missing port number and a
            // duplicate key added outside an inner try.
            try
            {
                // Stays REGDEVICES unless an argument names another command, which is what makes a
                // bare run list registered devices.
                Command command = Command.REGDEVICES;
                SubCommand subCommand = SubCommand.NONE;
                // Set by -save and read only by the /f scan, where it makes each device that
                // answers be saved.
                bool NeedSave = false;
                // Option values keyed by fixed names, each stored already converted: "port" and
                // "field" as int, "value" and "csv" as string, "state" as bool, "button" as a
                // PCButton, "newda", "da" and the scan bounds as byte, and "package" as byte[].
                // Readers cast them back to those types. Add throws on a second entry with the
                // same key, so repeating an option is an error.
                Dictionary<string, object> CommandData = new Dictionary<string, object>();

                // Every check below runs for every argument, so one argument is tested against
                // both the exact-word switches and all the prefix checks. Later subcommand
                // switches overwrite earlier ones, so "-di -st" runs -st.
                foreach (string arg in args)
                {
                    // Exact words are compared lowercased and trimmed, so "-DI" works too.
                    // Anything that matches no case falls through silently, which is how /dN, /sN
                    // and the --name=value options reach the prefix checks, and also why a
                    // misspelt switch is simply ignored.
                    switch (arg.ToLower().Trim())
                    {
                        case "/f":
                            command = Command.FINDDEVICES; break; //Найти устройства
                        case "/?":
                        case "--help": command = Command.HELP; break; //Показать помощь
                        case "-di": subCommand = SubCommand.INFO; break; //Информация об устройстве
                        case "-st": subCommand = SubCommand.STATE; break; //Состояния устройства
                        case "-dt": subCommand = SubCommand.TABLE; break; //Таблица устройства
                        case "-wt": subCommand = SubCommand.WRITETABLE; break; //Запись в таблицу устройства
                        case "-rt": subCommand = SubCommand.RESETTABLE; break; //Инициализация таблицы начальными значениями
                        case "-r": subCommand = SubCommand.RESET; break; //Сбросить устройство (RESET).
                        case "-pcb": subCommand = SubCommand.PRESSPCBUTTON; break; //Нажать кнопку ПК
                        case "-spc": subCommand = SubCommand.SETPC; break; //Установить блокировку ПК
                        case "-swd": subCommand = SubCommand.SETWD; break; //Установить WATCH DOG
                        case "-cda": subCommand = SubCommand.CHANGEDEVICEADDRESS; break; //сменить адрес устройства
                        // Only a flag: -save selects no command, so it must be combined with /f to
                        // have any effect.
                        case "-save": NeedSave = true; break;
                        case "-rf": subCommand = SubCommand.READFIELD; break;
                        case "-delete": subCommand = SubCommand.DELETE; break; //удалить устройство из реестра

                    }

                    // Selects the single-device command. The port number is whatever follows "/d",
                    // so "/d20" gives port 20. A missing or unparsable number, or "/d0", leaves
                    // port at 0, which throws and ends the run with exit code 9991.
                    if (arg.ToLower().StartsWith("/d"))
                    {
                        command = Command.GETDEVICE;
                        Int32 port = 0;
                        Int32.TryParse(arg.ToLower().Replace("/d", ""), out port);
                        if (port == 0)
                        {
                            throw new Exception("В команде /d необходимо указать номер порта (/d20)");
                        }
                        // Stored outside a try, so giving /d twice, or /d together with /s, makes
                        // this Add throw into the outer catch.
                        CommandData.Add("port", port);
                    }

                    // Same parsing as /d but selects SEND. Both store under "port", so a run can
                    // only name one port.
                    if (arg.ToLower().StartsWith("/s"))
                    {
                        command = Command.SEND;
                        Int32 port = 0;
                        Int32.TryParse(arg.ToLower().Replace("/s", ""), out port);
                        if (port == 0)
                        {
                            throw new Exception("В команде /s необходимо указать номер порта (/s20)");
                        }
                        CommandData.Add("port", port);
                    }

                    // Kept as int because -wt uses it as a column index and -rf casts it to a byte
                    // field number. A value that does not parse only prints an error and sets
                    // 9999. Parsing continues and the command still runs, finding no "field" entry
                    // and reporting the missing parameter.
                    if (arg.ToLower().StartsWith("--field="))
                    {
                        Int32 n = -1;
                        if (Int32.TryParse(arg.ToLower().Replace("--field=", ""), out n))
                        {
                            // Add sits outside any try here, so a repeated --field ends the run
                            // through the outer catch instead of the local message.
                            CommandData.Add("field", n);
                        }
                        else
                        {
                            System.Environment.ExitCode = 9999;
                            Console.WriteLine("Недопустимое значение параметра --field");
                        }
                    }

                    // Taken from the original argument with Substring rather than from the
                    // lowercased copy, so the text keeps its case for string table fields. It
                    // stays text here and is converted only in -wt, once the target column's type
                    // is known.
                    if (arg.ToLower().StartsWith("--value="))
                    {
                        string v = arg.Substring("--value=".Length);
                        CommandData.Add("value", v);
                    }

                    if (arg.ToLower().StartsWith("--state="))
                    {
                        string v = arg.ToLower().Replace("--state=", "");
                        // Only the word "on" (any case, spaces ignored) gives true. "off" and any
                        // other text, including a typo, give false rather than an error.
                        bool b = v.ToLower().Trim() == "on";
                        CommandData.Add("state", b);
                    }

                    if (arg.ToLower().StartsWith("--button="))
                    {
                        try
                        {
                            // Enum.Parse with ignoreCase true maps the text onto a PCButton
                            // member, so "--button=reboot" and "--button=REBOOT" give the same
                            // value. A name that is not a member throws and is reported here with
                            // 9999, leaving no "button" entry.
                            CommandData.Add("button", System.Enum.Parse(typeof(PCButton), arg.ToLower().Replace("--button=", ""), true));
                        }
                        catch
                        {
                            System.Environment.ExitCode = 9999;
                            Console.WriteLine("Недопустимое значение параметра --button");
                        }
                    }
                    // Substring keeps the file name's case. Only -st, -dt and -rf read this entry,
                    // and the file is not opened during parsing.
                    if (arg.ToLower().StartsWith("--csv="))
                    {
                        try
                        {
                            // Both the Add and any duplicate-key error sit inside this try, so a
                            // second --csv prints the local message and keeps the first name.
                            CommandData.Add("csv", arg.Substring("--csv=".Length));
                        }
                        catch
                        {
                            System.Environment.ExitCode = 9999;
                            Console.WriteLine("Недопустимое значение параметра --csv");
                        }
                    }
                    // byte.Parse accepts decimal 0 to 255. Text or a larger number such as 256
                    // throws and is reported with 9999, leaving no "newda" entry, so -cda then
                    // also reports the parameter as missing.
                    if (arg.ToLower().StartsWith("--newda="))
                    {
                        string v = arg.ToLower().Replace("--newda=", "");
                        try
                        {
                            CommandData.Add("newda", byte.Parse(v));
                        }
                        catch
                        {
                            System.Environment.ExitCode = 9999;
                            Console.WriteLine("Недопустимое значение параметра --newda");
                        }

                    }

                    // The device address used by /d, and the single address probed on each port by
                    // /f. Same decimal 0 to 255 rule as --newda. For /f the value 0 means "scan
                    // the address range", while /d passes 0 to the device as given.
                    if (arg.ToLower().StartsWith("--da="))
                    {
                        string v = arg.ToLower().Replace("--da=", "");
                        try
                        {
                            CommandData.Add("da", byte.Parse(v));
                        }
                        catch
                        {
                            System.Environment.ExitCode = 9999;
                            Console.WriteLine("Недопустимое значение параметра --da");
                        }

                    }

                    // Lower bound of the /f port scan, compared with the number after "COM".
                    // Stored as byte, so only ports 0 to 255 can be named as bounds.
                    if (arg.ToLower().StartsWith("--startport="))
                    {
                        string v = arg.ToLower().Replace("--startport=", "");
                        try
                        {
                            CommandData.Add("startport", byte.Parse(v));
                        }
                        catch
                        {
                            System.Environment.ExitCode = 9999;
                            Console.WriteLine("Недопустимое значение параметра --startport");
                        }

                    }

                    // Inclusive upper bound of the /f port scan, parsed the same way as
                    // --startport.
                    if (arg.ToLower().StartsWith("--endport="))
                    {
                        string v = arg.ToLower().Replace("--endport=", "");
                        try
                        {
                            CommandData.Add("endport", byte.Parse(v));
                        }
                        catch
                        {
                            System.Environment.ExitCode = 9999;
                            Console.WriteLine("Недопустимое значение параметра --endport");
                        }

                    }
                    // Lower bound of the address range probed on each port. It is replaced when
                    // --da is non-zero.
                    if (arg.ToLower().StartsWith("--startaddress="))
                    {
                        string v = arg.ToLower().Replace("--startaddress=", "");
                        try
                        {
                            CommandData.Add("startaddress", byte.Parse(v));
                        }
                        catch
                        {
                            System.Environment.ExitCode = 9999;
                            Console.WriteLine("Недопустимое значение параметра --startaddress");
                        }

                    }
                    // Inclusive upper bound of the probed address range. If it is below the start,
                    // no address is tried.
                    if (arg.ToLower().StartsWith("--endaddress="))
                    {
                        string v = arg.ToLower().Replace("--endaddress=", "");
                        try
                        {
                            CommandData.Add("endaddress", byte.Parse(v));
                        }
                        catch
                        {
                            System.Environment.ExitCode = 9999;
                            Console.WriteLine("Недопустимое значение параметра --endaddress");
                        }

                    }

                    // Raw bytes for /s, written as hexadecimal tokens separated by single spaces,
                    // so the option must be quoted on the command line. For example, "--package=0A
                    // ff 1" gives {0x0A, 0xFF, 0x01}. Two spaces in a row make an empty token, and
                    // a token above FF overflows; either one throws, and the whole package is
                    // dropped with 9999.
                    if (arg.ToLower().StartsWith("--package="))
                    {
                        string[] splitstr = arg.ToLower().Replace("--package=", "").Split(new char[] { ' ' });
                        try
                        {
                            // Sized from the token count before parsing, so the array holds
                            // exactly one byte per token in the order typed.
                            byte[] package = new byte[splitstr.Length];
                            for (int j = 0; j < splitstr.Length; j++)
                            {
                                package[j] = byte.Parse(splitstr[j], System.Globalization.NumberStyles.HexNumber);
                            }
                            CommandData.Add("package", package);
                        }
                        catch
                        {
                            System.Environment.ExitCode = 9999;
                            Console.WriteLine("Недопустимое значение параметра --package");
                        }

                    }

                }

                // Runs the one command picked during parsing. None of the success paths set the
                // exit code, so a 9999 left by a bad option survives even when the command itself
                // succeeds.
                switch (command)
                {
                    // Lists the devices the access library reports as registered, one line each
                    // with its COM port and address. A null result and an empty array are treated
                    // alike and give exit code 9897.
                    case Command.REGDEVICES:
                        {

                            ICrossBoard[] devices = CrossBoardAccess.GetRegisteredCrossBoards();
                            if (devices != null && devices.Length > 0)
                            {
                                Console.WriteLine("Зарегистрованы устройства:");
                                foreach (ICrossBoard device in devices)
                                {
                                    Console.WriteLine("COM" + device.ComPort + " адрес: " + device.DeviceAddress);
                                }
                            }
                            else
                            {
                                System.Environment.ExitCode = 9897;
                                Console.WriteLine("Нет зарегистрированных устройств.");
                            }
                        }
                        break;

                    // Opens the /s port with address 0 and the driver's default baud rate, writes
                    // the package unchanged, and prints the reply text the object keeps in
                    // ReceivedBytesStr. Without --package nothing is opened, and the exit code is
                    // 9999.
                    case Command.SEND:
                        {
                            if (CommandData.ContainsKey("package"))
                            {
                                // "port" is always present here because SEND is only chosen when
                                // /s stored one. The third argument is the device address, the
                                // same parameter the /f scan varies.
                                DeviceConnectionParams ConnectionParams = new DeviceConnectionParams((int)CommandData["port"], DrvCrossBoard.DefaultBaudRate, 0);
                                ICrossBoard a = CrossBoardAccess.Create(ConnectionParams);
                                try
                                {
                                    a.SendData((byte[])CommandData["package"]);
                                    Console.WriteLine(a.ReceivedBytesStr);
                                }
                                catch
                                {
                                    // Any exception from sending ends here. If the object recorded
                                    // a driver exception, its message and code 9900 are preferred
                                    // over the generic message with 9898. Unlike ShowError, no
                                    // inner message or device code is shown.
                                    if (a.DriverException != null)
                                    {
                                        System.Environment.ExitCode = 9900;
                                        Console.WriteLine(a.DriverException.Message);
                                    }
                                    else
                                    {
                                        System.Environment.ExitCode = 9898;
                                        Console.WriteLine("Ошибка выполнения команды");
                                    }
                                }
                            }
                            else
                            {
                                System.Environment.ExitCode = 9999;
                                Console.WriteLine("Должен быть задан параметр --package");
                            }
                        } break;

                    // Only prints help. Any other arguments given alongside /? or --help are
                    // parsed but have no effect.
                    case Command.HELP:
                        {
                            Usage();
                        } break;

                    // Scans each serial port the system lists whose number lies in the requested
                    // range. On each such port it tries every address in the requested range and
                    // reports each one that answers TestConnection. The probes run one after
                    // another, so with the defaults one port costs 254 connection tests.
                    case Command.FINDDEVICES:
                        {
                            // Names come from SerialPort.GetPortNames, so only ports present on
                            // this machine are tried, whatever range is given.
                            string[] portNames = SerialPort.GetPortNames();

                            // The defaults cover every port number a byte can hold (0 to 255) and
                            // addresses 1 to 254. Each of the four options replaces one of these
                            // bounds.
                            byte startPort;
                            if (CommandData.ContainsKey("startport"))
                            {
                                startPort = (byte)CommandData["startport"];
                            }
                            else
                            { startPort = 0; };

                            byte endPort;
                            if (CommandData.ContainsKey("endport"))
                            {
                                endPort = (byte)CommandData["endport"];
                            }
                            else
                            { endPort = 255; };

                            byte startAddress;
                            if (CommandData.ContainsKey("startaddress"))
                            {
                                startAddress = (byte)CommandData["startaddress"];
                            }
                            else
                            { startAddress = 1; };

                            byte endAddress;
                            if (CommandData.ContainsKey("endaddress"))
                            {
                                endAddress = (byte)CommandData["endaddress"];
                            }
                            else
                            { endAddress = 254; };

                            // A value of 0 means "use the address range". Any other value narrows
                            // the scan to that one address on every port.
                            byte DeviceAddress;
                            if (CommandData.ContainsKey("da"))
                            {
                                DeviceAddress = (byte)CommandData["da"];
                            }
                            else
                            { DeviceAddress = 0; };

                            // Becomes true at the first device that answers. If it is still false
                            // after all ports, the exit code is 9899.
                            bool Find = false;

                            foreach (string portName in portNames)
                            {
                                int port = 0;
                                // The port number is taken from the name by removing "COM", so
                                // "COM7" gives 7. A name in another form fails TryParse and yields
                                // 0, which lies inside the default port range.
                                Int32.TryParse(portName.Replace("COM", ""), out port);

                                // Inclusive on both ends. For example, --startport=3 --endport=5
                                // with COM1 and COM4 present probes only COM4.
                                if (port >= startPort && port <= endPort)
                                {
                                    if (DeviceAddress != 0)
                                    {
                                        // Overwrites the range bounds themselves, so the narrowing
                                        // repeats on every port without harm, and the single
                                        // address is tried once per port.
                                        startAddress = DeviceAddress;
                                        endAddress = DeviceAddress;
                                    }

                                    // The loop variable is int while the bounds are bytes, so an
                                    // end address of 255 still terminates (the loop stops when a
                                    // reaches 256).
                                    for (int a = startAddress; a <= endAddress; a++)
                                    {
                                        DeviceConnectionParams ConnectionParams = new DeviceConnectionParams(port, DrvCrossBoard.DefaultBaudRate, a);
                                        // Each port and address pair is tested separately, so
                                        // several devices on one port are each reported, each on
                                        // its own line.
                                        if (CrossBoardAccess.TestConnection(ConnectionParams))
                                        {
                                            Find = true;
                                            Console.WriteLine("Устройство обнаружено: " + portName + " Адрес: " + a);
                                            if (NeedSave)
                                            {
                                                // A separate device object is created for the found
                                                // pair and asked to save its settings. Per the help
                                                // text, this stores the device in the registry.
                                                ICrossBoard r = CrossBoardAccess.Create(ConnectionParams);
                                                r.SaveCurrentSettings();
                                            }
                                        }

                                    }

                                }
                            }


                            if (!Find)
                            {
                                System.Environment.ExitCode = 9899;
                                Console.WriteLine("Устройств не обнаружено");
                            }
                        }
                        break;

                    // Opens one device on the /d port and runs the chosen subcommand against it.
                    // Every subcommand follows the same pattern: make one device call, check
                    // LastResult, then print the success text or hand the object to ShowError.
                    case Command.GETDEVICE:
                        {
                            // Without --da, the library's default address is used.
                            byte DeviceAddress = CrossBoardAccess.DEFAULT_ADDRESS;
                            if (CommandData.ContainsKey("da"))
                            {
                                DeviceAddress = (byte)CommandData["da"];
                            }

                            // "port" is always present here because GETDEVICE is only chosen when
                            // /d stored one.
                            DeviceConnectionParams ConnectionParams = new DeviceConnectionParams((int)CommandData["port"], DrvCrossBoard.DefaultBaudRate,DeviceAddress );

                            // The LastResult checks and ShowError below read their state from this
                            // one object after each call made on it.
                            ICrossBoard cb = CrossBoardAccess.Create(ConnectionParams);



                            switch (subCommand)
                            {


                                // Prints one semicolon-separated line: name, firmware version with
                                // its build date as day-month-year, protocol version, type,
                                // subtype, and the serial number in hex through BinaryToString.
                                case SubCommand.INFO:
                                    DeviceInfo di = cb.GetDeviceInfo();
                                    if (cb.LastResult)
                                    {
                                        Console.WriteLine(di.name + ";firmware: " + di.firmwareVersion + "." + di.firmwareSubVersion + "(" + di.firmwareDay + "-" + di.firmwareMonth + "-" + di.firmwareYear + ");protocol:" + di.protocolVersion + "." + di.protocolSubVersion + ";type:" + di.type.ToString() + ";subtype:" + di.subType.ToString() + ";serial:" + CrossBoardUtil.Program.BinaryToString(di.serialNumber));
                                    }
                                    else
                                    {
                                        ShowError(cb);
                                    }


                                    break;
                                case SubCommand.STATE:

                                    // The state is read first. The output file is then created,
                                    // truncating any existing one, before LastResult is checked,
                                    // so a failed read still leaves the named file behind, empty.
                                    CrossBoardState State = cb.GetCrossBoardState();

                                    FileStream f = null;
                                    if (CommandData.ContainsKey("csv"))
                                    {
                                        f = new FileStream(CommandData["csv"].ToString(), FileMode.Create);
                                    }

                                    // Built in parallel with the console lines. Each CSV line is
                                    // "NAME;value", where NAME is the enum member's own name and
                                    // value is 1 or 0 for flags, while the console shows the
                                    // GetDescription text with a Russian yes or no.
                                    string csv = string.Empty;

                                    if (cb.LastResult)
                                    {
                                        // The device's overall state is shown on the console only;
                                        // no CSV line is written for it.
                                        Console.WriteLine("Состояние устройства: " + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(State.StateTypeValue));

                                        Console.WriteLine("Флаги состояния датчиков:");
                                        // A flag counts as set only when every bit of that member
                                        // is set in IndicatorStateValue ((value & flag) == flag).
                                        // The same test repeats for SENSOR1 to SENSOR10 in a fixed
                                        // order, which is also the order of their CSV lines.
                                        if ((int)(State.IndicatorStateValue & CrossBoardState.IndicatorState.SENSOR1) == (int)CrossBoardState.IndicatorState.SENSOR1)
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR1.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR1) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR1.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR1) + ": нет");
                                        }

                                        if ((int)(State.IndicatorStateValue & CrossBoardState.IndicatorState.SENSOR2) == (int)CrossBoardState.IndicatorState.SENSOR2)
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR2.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR2) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR2.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR2) + ": нет");
                                        }


                                        if ((int)(State.IndicatorStateValue & CrossBoardState.IndicatorState.SENSOR3) == (int)CrossBoardState.IndicatorState.SENSOR3)
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR3.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR3) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR3.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR3) + ": нет");
                                        }

                                        if ((int)(State.IndicatorStateValue & CrossBoardState.IndicatorState.SENSOR4) == (int)CrossBoardState.IndicatorState.SENSOR4)
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR4.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR4) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR4.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR4) + ": нет");
                                        }

                                        if ((int)(State.IndicatorStateValue & CrossBoardState.IndicatorState.SENSOR5) == (int)CrossBoardState.IndicatorState.SENSOR5)
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR5.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR5) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR5.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR5) + ": нет");
                                        }

                                        if ((int)(State.IndicatorStateValue & CrossBoardState.IndicatorState.SENSOR6) == (int)CrossBoardState.IndicatorState.SENSOR6)
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR6.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR6) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR6.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR6) + ": нет");
                                        }

                                        if ((int)(State.IndicatorStateValue & CrossBoardState.IndicatorState.SENSOR7) == (int)CrossBoardState.IndicatorState.SENSOR7)
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR7.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR7) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR7.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR7) + ": нет");
                                        }

                                        if ((int)(State.IndicatorStateValue & CrossBoardState.IndicatorState.SENSOR8) == (int)CrossBoardState.IndicatorState.SENSOR8)
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR8.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR8) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR8.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR8) + ": нет");
                                        }

                                        if ((int)(State.IndicatorStateValue & CrossBoardState.IndicatorState.SENSOR9) == (int)CrossBoardState.IndicatorState.SENSOR9)
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR9.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR9) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR9.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR9) + ": нет");
                                        }

                                        if ((int)(State.IndicatorStateValue & CrossBoardState.IndicatorState.SENSOR10) == (int)CrossBoardState.IndicatorState.SENSOR10)
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR10.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR10) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.IndicatorState.SENSOR10.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.IndicatorState.SENSOR10) + ": нет");
                                        }


                                        // Device flags use the same all-bits test against
                                        // DeviceStateValue, for ACK and then input2 to input7,
                                        // continuing the same CSV.
                                        Console.WriteLine("Флаги состояния устройства:");
                                        if ((int)(State.DeviceStateValue & CrossBoardState.DeviceState.ACK) == (int)CrossBoardState.DeviceState.ACK)
                                        {
                                            csv += CrossBoardState.DeviceState.ACK.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.ACK) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.DeviceState.ACK.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.ACK) + ": нет");
                                        }

                                        if ((int)(State.DeviceStateValue & CrossBoardState.DeviceState.input2) == (int)CrossBoardState.DeviceState.input2)
                                        {
                                            csv += CrossBoardState.DeviceState.input2.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.input2) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.DeviceState.input2.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.input2) + ": нет");
                                        }

                                        if ((int)(State.DeviceStateValue & CrossBoardState.DeviceState.input3) == (int)CrossBoardState.DeviceState.input3)
                                        {
                                            csv += CrossBoardState.DeviceState.input3.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.input3) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.DeviceState.input3.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.input3) + ": нет");
                                        }

                                        if ((int)(State.DeviceStateValue & CrossBoardState.DeviceState.input4) == (int)CrossBoardState.DeviceState.input4)
                                        {
                                            csv += CrossBoardState.DeviceState.input4.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.input4) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.DeviceState.input4.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.input4) + ": нет");
                                        }

                                        if ((int)(State.DeviceStateValue & CrossBoardState.DeviceState.input5) == (int)CrossBoardState.DeviceState.input5)
                                        {
                                            csv += CrossBoardState.DeviceState.input5.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.input5) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.DeviceState.input5.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.input5) + ": нет");
                                        }

                                        if ((int)(State.DeviceStateValue & CrossBoardState.DeviceState.input6) == (int)CrossBoardState.DeviceState.input6)
                                        {
                                            csv += CrossBoardState.DeviceState.input6.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.input6) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.DeviceState.input6.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.input6) + ": нет");
                                        }

                                        if ((int)(State.DeviceStateValue & CrossBoardState.DeviceState.input7) == (int)CrossBoardState.DeviceState.input7)
                                        {
                                            csv += CrossBoardState.DeviceState.input7.ToString() + ";1\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.input7) + ": да");
                                        }
                                        else
                                        {
                                            csv += CrossBoardState.DeviceState.input7.ToString() + ";0\n";
                                            Console.WriteLine("\t" + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(CrossBoardState.DeviceState.input7) + ": нет");
                                        }

                                        // The remaining values are not flags. The WD, current and
                                        // power states go to the CSV by enum name and to the
                                        // console by description, action presence as 1 or 0, and
                                        // the action code as its ToString text.
                                        csv += "WD_STATE;" + State.WDStateValue.ToString() + "\n";
                                        Console.WriteLine("Состояние WD: " + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(State.WDStateValue));

                                        csv += "ELECTRICITY_STATE;" + State.ElectricityIndStateValue.ToString() + "\n";
                                        Console.WriteLine("Состояние датчика тока: " + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(State.ElectricityIndStateValue));

                                        csv += "POWER_STATE;" + State.PowerIndStateValue.ToString() + "\n";
                                        Console.WriteLine("Состояние датчика питания: " + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription(State.PowerIndStateValue));

                                        csv += "ACTIONS;" + (State.isActions ? "1" : "0") + "\n";
                                        Console.WriteLine("Наличие действий: " + (State.isActions ? "да" : "нет"));

                                        csv += "ACTION_CODE;" + State.Action_Code.ToString() + "\n";
                                        Console.WriteLine("Код действия: " + State.Action_Code.ToString());

                                        // The CSV is written in one go after every line is built,
                                        // then the stream is closed. f is non-null here because it
                                        // was created under the same condition.
                                        if (CommandData.ContainsKey("csv"))
                                        {
                                           
                                            // ASCIIEncoding.Default is the Default property
                                            // inherited from Encoding, so the bytes follow the
                                            // platform default encoding rather than 7-bit ASCII.
                                            byte[] w = ASCIIEncoding.Default.GetBytes(csv);
                                            f.Write(w, 0, w.Length);
                                            f.Close();
                                        }



                                    }
                                    else
                                    {
                                        ShowError(cb);
                                    }
                                    break;
                                case SubCommand.TABLE:
                                    // Reads table 1 of the device as a DataTable. The first row is
                                    // printed as one "column: value" line per column and written
                                    // to the CSV as "column;value".
                                    DataTable Table = cb.GetCrossBoardTable(1);

                                    FileStream f1 = null;
                                    if (CommandData.ContainsKey("csv"))
                                    {
                                        f1 = new FileStream(CommandData["csv"].ToString(), FileMode.Create);
                                    }

                                    string csv1 = string.Empty;

                                    if (cb.LastResult)
                                    {
                                        // Only row 0 is used. A table with no rows makes this
                                        // index throw into the outer catch.
                                        DataRow r = Table.Rows[0];

                                        // The column order defines the field numbers: --field for
                                        // -wt indexes these columns, so the column printed at
                                        // position n (counting from 0) is field n.
                                        foreach (System.Data.DataColumn c in Table.Columns)
                                        {
                                            csv1 += c.ColumnName + ";" + r[c].ToString() + "\n";
                                            Console.WriteLine(c.ColumnName + ": " + r[c].ToString());
                                        }

                                        if (CommandData.ContainsKey("csv"))
                                        {

                                            // Same encoding and single write as the -st file.
                                            byte[] w = ASCIIEncoding.Default.GetBytes(csv1);
                                            f1.Write(w, 0, w.Length);
                                            f1.Close();
                                        }



                                    }
                                    else
                                    {
                                        ShowError(cb);
                                    }

                                    break;
                                // Needs --field and a non-empty --value. The table is read first
                                // only to learn the target column's .NET type, which decides how
                                // the text is converted before WriteTableField sends it.
                                case SubCommand.WRITETABLE:
                                    {
                                        object v = null;
                                        if (CommandData.ContainsKey("field") && CommandData.ContainsKey("value") && CommandData["value"].ToString() != string.Empty)
                                        {
                                            // A field number outside the table's columns,
                                            // including a negative one, makes Columns[field]
                                            // throw, ending in the outer catch with 9991.
                                            int field = (int)CommandData["field"];

                                            DataTable t = cb.GetCrossBoardTable(1);
                                            if (cb.LastResult)
                                            {
                                                // String columns take the text unchanged, keeping
                                                // its original case.
                                                if (t.Columns[field].DataType == typeof(string))
                                                {
                                                    v = CommandData["value"];
                                                }
                                                else if (t.Columns[field].DataType == typeof(Int32))
                                                {
                                                    // Int32 and Int16 columns use TryParse, so text that
                                                    // fails to parse or is out of range is written as 0
                                                    // with no error. For example, "abc" or, for Int16,
                                                    // "40000" both write 0.
                                                    int c = 0;
                                                    Int32.TryParse(CommandData["value"].ToString(), out c);
                                                    v = c;
                                                }
                                                else if (t.Columns[field].DataType == typeof(Int16))
                                                {
                                                    Int16 c = 0;
                                                    Int16.TryParse(CommandData["value"].ToString(), out c);
                                                    v = c;
                                                }
                                                else
                                                {
                                                    // Every other column type is treated as a byte array
                                                    // given as decimal numbers separated by single
                                                    // spaces. For example, "1 2 300" becomes {1, 2, 0},
                                                    // because 300 fails Byte.TryParse, which leaves that
                                                    // element 0. Unlike --package, these numbers are
                                                    // decimal, not hex.
                                                    string[] splitstr = CommandData["value"].ToString().Split(new char[] { ' ' });
                                                    byte[] array = new byte[splitstr.Length];
                                                    for (int j = 0; j < splitstr.Length; j++)
                                                    {
                                                        Byte.TryParse(splitstr[j], out array[j]);
                                                    }
                                                    v = array;
                                                }


                                                // Writes to table 1, the same table whose column
                                                // types were just read, so the conversion above
                                                // matches the field being written.
                                                cb.WriteTableField((byte)1, 0, (byte)field, v);
                                                if (cb.LastResult)
                                                {
                                                    Console.WriteLine("Поле записано");
                                                }
                                                else
                                                {
                                                    ShowError(cb);
                                                }
                                            }
                                            else
                                            {
                                                // Reached when the preliminary table read fails, in
                                                // which case nothing is written.
                                                ShowError(cb);
                                            }

                                        }
                                        else
                                        {
                                            // Also reached when --value is given but empty, since
                                            // an empty string is refused along with a missing
                                            // option.
                                            System.Environment.ExitCode = 9999;
                                            Console.WriteLine("Отсутствуют обязательные параметры --value=... и --field=...");
                                        }
                                    }
                                    break;
                                // Takes no options; success is judged by LastResult alone.
                                case SubCommand.RESETTABLE:
                                    cb.ResetTable();
                                    if (cb.LastResult)
                                    {
                                        Console.WriteLine("Таблица заполнена значениями по умолчанию");
                                    }
                                    else
                                    {
                                        ShowError(cb);
                                    }
                                    break;
                                // Reads one field of table 1 and prints its ToString text. The CSV
                                // receives only that text, with no name and no trailing newline,
                                // unlike the -st and -dt files.
                                case SubCommand.READFIELD:
                                    {
                                        FileStream f2 = null;
                                        // The file is created before --field is checked, so a run
                                        // with a missing --field still creates, or empties, the
                                        // named file.
                                        if (CommandData.ContainsKey("csv"))
                                        {
                                            f2 = new FileStream(CommandData["csv"].ToString(), FileMode.Create);
                                        }

                                        string csv2 = string.Empty;
                                        if (CommandData.ContainsKey("field"))
                                        {
                                            int v2 = (int)CommandData["field"];
                                            // The field number reaches the device as a byte
                                            // through an unchecked cast, so --field=257 is sent as
                                            // 1.
                                            object value = cb.ReadTableField(1, 0, (byte)v2);
                                            if (cb.LastResult)
                                            {
                                                csv2 = value.ToString();
                                                Console.WriteLine("Значение поля - " + value.ToString());

                                                if (CommandData.ContainsKey("csv"))
                                                {

                                                    byte[] w = ASCIIEncoding.Default.GetBytes(csv2);
                                                    f2.Write(w, 0, w.Length);
                                                    f2.Close();
                                                }
                                               
                                            }
                                            else
                                            {
                                                ShowError(cb);
                                            }
                                        }
                                        else
                                        {
                                            System.Environment.ExitCode = 9999;
                                            Console.WriteLine("Не указан параметр --field");
                                        }
                                    }
                                    break;
                                // --state=on enables the lock on turning the PC off, and any other
                                // value disables it. The confirmation repeats the requested state
                                // rather than one read back from the device.
                                case SubCommand.SETPC:
                                    if (CommandData.ContainsKey("state"))
                                    {
                                        cb.SetPC((bool)CommandData["state"]);
                                        if (cb.LastResult)
                                        {
                                            Console.WriteLine("Блокировка отключения ПК - " + ((bool)CommandData["state"] ? "включена" : "отключена"));
                                        }
                                        else
                                        {
                                            ShowError(cb);
                                        }
                                    }
                                    else
                                    {
                                        // Also reached when --state was never given, because a bad
                                        // --state value still stores false instead of being
                                        // rejected.
                                        System.Environment.ExitCode = 9999;
                                        Console.WriteLine("Не указан параметр --state");
                                    }
                                    break;
                                // Same on/off handling as -spc, applied to the watchdog.
                                case SubCommand.SETWD:
                                    if (CommandData.ContainsKey("state"))
                                    {
                                        cb.SetWD((bool)CommandData["state"]);
                                        if (cb.LastResult)
                                        {
                                            Console.WriteLine("Watch Dog " + ((bool)CommandData["state"] ? "включен" : "отключен"));
                                        }
                                        else
                                        {
                                            ShowError(cb);
                                        }
                                    }
                                    else
                                    {
                                        System.Environment.ExitCode = 9999;
                                        Console.WriteLine("Не указан параметр --state");
                                    }
                                    break;
                                // A full device reset with no options; success is judged by
                                // LastResult alone.
                                case SubCommand.RESET:
                                    cb.Reset();
                                    if (cb.LastResult)
                                    {
                                        Console.WriteLine("Устройство сброшено");
                                    }
                                    else
                                    {
                                        ShowError(cb);
                                    }
                                    break;
                                // Sends the parsed PCButton and echoes its description. A --button
                                // that failed to parse left no entry, so that case also ends in
                                // the missing-parameter message.
                                case SubCommand.PRESSPCBUTTON:
                                    if (CommandData.ContainsKey("button"))
                                    {
                                        cb.PressPCButton((PCButton)CommandData["button"]);
                                        if (cb.LastResult)
                                        {
                                            Console.WriteLine("Нажата кнопка - " + Briririx.ParkMaster.Common.Auxiliary.Util.GetDescription((PCButton)CommandData["button"]));
                                        }
                                        else
                                        {
                                            ShowError(cb);
                                        }
                                    }
                                    else
                                    {
                                        System.Environment.ExitCode = 9999;
                                        Console.WriteLine("Не указан параметр --button");
                                    }
                                    break;
                                // Changes the address of the device opened at --da (or the default
                                // address) to the value of --newda.
                                case SubCommand.CHANGEDEVICEADDRESS:
                                    if (CommandData.ContainsKey("newda"))
                                    {
                                        cb.ChangeDeviceAddress((byte)CommandData["newda"]);
                                        if (cb.LastResult)
                                        {
                                            Console.WriteLine("Адрес устройства изменен");
                                        }
                                        else
                                        {
                                            ShowError(cb);
                                        }
                                    }
                                    else
                                    {
                                        System.Environment.ExitCode = 9999;
                                        Console.WriteLine("Не задано значение параметра --newda");
                                    }
                                    break;
                                // Per the help text, this removes the device's registration, the
                                // counterpart of /f -save.
                                case SubCommand.DELETE:
                                    cb.DeleteCurrentSettings();
                                    if (cb.LastResult)
                                    {
                                        Console.WriteLine("Регистрация устройства удалена");
                                    }
                                    else
                                    {
                                        ShowError(cb);
                                    }
                                    break;

                                // A /d command without a subcommand lands here with 9992, as does
                                // any subcommand value not handled above.
                                case SubCommand.NONE:
                                default:
                                    {
                                        System.Environment.ExitCode = 9992;
                                        Console.WriteLine("Неизвестная команда устройства.Допустимые команды устройства: -di,-st,-dt,-wt,-rt,-r,-pcb,-cda,-swd,-spc.");
                                    }
                                    break;

                            }

                        }
                        ; break;

                }




            }
            catch (Exception e)
            {
                // Reached by the deliberate throws for /d or /s without a port, by repeated
                // options stored outside an inner try, and by any exception from the device
                // library or file access not caught closer. Only the message is printed, without
                // the exception type or stack.
                System.Environment.ExitCode = 9991;
                Console.WriteLine(e.Message);
            }

        }



    }
}
