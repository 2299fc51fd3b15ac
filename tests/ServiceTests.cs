/*
 * Integration tests that run the ShareCOMAccessService executable from the stubs folder under mono
 * and drive CrossBoardAccess and the board command-line tool through it. The constructor starts
 * the process, waits for it to report that it is listening, and sets CrossBoardAccess's private
 * static isService flag back to true. Dispose stops the process and sets the flag again. The
 * service's output is collected in a shared StringBuilder so tests can check its log lines.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using Sydevia.Devices.Common;
using Sydevia.Devices.CrossBoardAccessLib;
using Sydevia.Devices.CrossBoardAccessLib.WCFCOMAccess;
using Sydevia.Devices.CrossBoardLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// CrossBoardAccess через заглушку службы ShareCOMAccessService (A1)
    /// </summary>
    [Collection("Board")]
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// Filled by BoardFixture.Start with the service's output, and read only through
        /// ServiceOutput under a lock on this object.
        /// </summary>
        private readonly StringBuilder _serviceOutput = new StringBuilder();
        private Process _service;

        public ServiceTests(BoardFixture board)
        {
            _service = BoardFixture.Start("mono", Path.Combine(BoardFixture.Root,
                "stubs/ShareCOMAccessService/bin/Debug/net48/ShareCOMAccessService.exe"), _serviceOutput);
            // Polls up to 100 times at 100 ms, about 10 seconds. If the word never appears, setup
            // carries on anyway and the tests fail later.
            for (int i = 0; i < 100 && !ServiceOutput.Contains("слушает"); i++) Thread.Sleep(100);
            RetryService();
            BoardFixture.Run("/d5", "-r");
        }

        private string ServiceOutput
        {
            get { lock (_serviceOutput) return _serviceOutput.ToString(); }
        }

        /// <summary>
        /// CrossBoardAccess запоминает неответившую службу до конца процесса
        /// </summary>
        private static void RetryService()
        {
            // The field is static, so the target is null. If the field is renamed, GetField
            // returns null and this line throws NullReferenceException.
            typeof(CrossBoardAccess).GetField("isService", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        }

        public void Dispose()
        {
            if (_service != null) BoardFixture.Stop(_service);
            // Runs after the process is stopped, so a test that stopped the service early still
            // leaves the flag set for the next test.
            RetryService();
        }

        [Fact]
        public void RegisteredBoardsThroughWrapper()
        {
            // Saves settings for port 5, address 81. The registered board must then come back as
            // the wrapper type, which shows that access goes through the service.
            CrossBoardAccess.Create(new DeviceConnectionParams(5, DrvCrossBoard.DefaultBaudRate, 81)).SaveCurrentSettings();
            ICrossBoard board = Assert.Single(CrossBoardAccess.GetRegisteredCrossBoards());
            Assert.Equal("CrossBoardWrapper", board.GetType().Name);
            Assert.Equal(5, board.ComPort);
            Assert.Equal(81, board.DeviceAddress);
            Assert.Contains("COM5 адрес: 81", BoardFixture.Run());
            // Deleting through the wrapper must also clear the driver's own registry, so later
            // tests start with no registered devices.
            board.DeleteCurrentSettings();
            Assert.True(board.LastResult);
            Assert.Empty(DrvCrossBoard.GetRegisteredDevices());
        }

        [Fact]
        public void DeviceInfoAndFieldThroughService()
        {
            Assert.StartsWith("Cross_CUBE;firmware: 2.5", BoardFixture.Run("/d5", "-di"));
            Assert.True(CrossBoardAccess.TestConnection(new DeviceConnectionParams(5, DrvCrossBoard.DefaultBaudRate, 81)));
            BoardFixture.Run("/d5", "-wt", "--field=2", "--value=700");
            Assert.Contains("Значение поля - 700", BoardFixture.Run("/d5", "-rf", "--field=2"));
            Assert.Contains("Длительность нажатия кнопки, мс (2): 700", BoardFixture.Run("/d5", "-dt"));
            Assert.Contains("GetDeviceInfo: выполнено", ServiceOutput);
            Assert.Contains("WriteTableField: выполнено", ServiceOutput);
        }

        [Fact]
        public void BoardErrorArrivesThroughService()
        {
            int exitCode;
            Assert.Contains("Нет такой таблицы, строки или поля", BoardFixture.Run(out exitCode, "/d5", "-rf", "--field=9"));
            Assert.Equal(2, exitCode);
            // Uses address 3 instead of 81 on the same port. The tool must report no answer with
            // exit code 9900.
            Assert.Contains("Устройство не отвечает", BoardFixture.Run(out exitCode, "/d5", "--da=3", "-di"));
            Assert.Equal(9900, exitCode);
        }

        [Fact]
        public void PackageReachesBoardThroughService()
        {
            Assert.StartsWith("02 51 19 FC 00", BoardFixture.Run("/s5", "--package=02 51 01 FC AE"));
            // The service log must show exactly the bytes the tool was given.
            Assert.Contains("SendData: выполнено, отправлено 02 51 01 FC AE", ServiceOutput);
        }

        [Fact]
        public void ReplyOfUnexpectedTypeIsRejected()
        {
            MemoryStream ms = new MemoryStream();
            // An ArrayList is serialized into _ret. The wrapper's Ret_Value getter must reject it
            // with SerializationException, which reaches the test wrapped in
            // TargetInvocationException because the getter is called through reflection.
            new BinaryFormatter().Serialize(ms, new ArrayList { 1 });
            OperationResult result = new OperationResult();
            result._ret = ms.ToArray();
            object wrap = Activator.CreateInstance(typeof(CrossBoardAccess).Assembly.GetType(
                "Sydevia.Devices.CrossBoardAccessLib.OperationResultWrapper"), BindingFlags.Instance | BindingFlags.Public, null, new object[] { result }, null);
            TargetInvocationException e = Assert.Throws<TargetInvocationException>(() => wrap.GetType().GetProperty("Ret_Value").GetValue(wrap, null));
            Assert.IsType<SerializationException>(e.InnerException);
        }

        [Fact]
        public void WithoutServiceDriverAnswers()
        {
            // _service is cleared so Dispose does not stop the process a second time. With no
            // service running, Create must return the driver itself.
            BoardFixture.Stop(_service);
            _service = null;
            ICrossBoard board = CrossBoardAccess.Create(new DeviceConnectionParams(5, DrvCrossBoard.DefaultBaudRate, 81));
            Assert.IsType<DrvCrossBoard>(board);
            Assert.Equal("Cross_CUBE", board.GetDeviceInfo().name);
        }
    }
}
