/*
 * Drives a LoopbackTest whose logger and engine gateway are recording fakes and whose password
 * decryptor prefixes "plain-", so the decrypted password can be seen reaching the engine. The
 * constructor initialises the test with a STUN URL, a user and a sealed password, and stores
 * whatever OnComplete reports in _passed, which stays null when nothing reports. The tests call
 * the engine callbacks OnConnectionSuccess, OnConnectionFailed and OnQosReport directly.
 */
using System.Linq;
using C9Logging.Contracts;
using DrameNix.Tests.Pbx;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.Media
{
    // The loopback test over the engine's gateway (IEventGateway), as the gateway service runs it.
    public class LoopbackTestTests
    {
        private readonly CallManagerTests.Fake _engine, _log;
        private readonly LoopbackTest _test;
        private bool? _passed;

        public LoopbackTestTests()
        {
            _test = new LoopbackTest(CallManagerTests.Fake.Of<ILogService>(out _log), CallManagerTests.Fake.Of<IEventGateway>(out _engine));
            var aes = CallManagerTests.Fake.Of<IAesUtilities>(out var aesFake);
            aesFake.On["Decrypt"] = a => "plain-" + a[0];
            _test.Initialize(aes, "stun:stun.example:3478", "stun-user", "sealed");
            _test.OnComplete = passed => _passed = passed;
        }

        [Fact]
        public void AConnectOnlyTestAsksTheEngineWithTheDecryptedPasswordAndReportsThePass()
        {
            // The second argument true asks for a connect-only test, sent as EstablishConnection;
            // false gives ProcessQosTest.
            _test.StartLoopbackTest(10000, true);
            _test.OnConnectionSuccess("");

            var call = _engine.Calls.Single(c => c.Name == "StartLoopbackTest");
            Assert.Equal(new object[] { C9LoopbackTestType.EstablishConnection, "stun:stun.example:3478", "stun-user", "plain-sealed", 10000 }, call.Args);
            Assert.True(_passed);
        }

        [Fact]
        public void AFailedConnectionIsReportedAndAClosedGatewayIsNotAsked()
        {
            _test.StartLoopbackTest(10000, true);
            _test.OnConnectionFailed();
            // Once the gateway is marked closed, a second start sends nothing to the engine.
            _test.GatewayHasBeenClosed = true;
            _test.StartLoopbackTest(10000, false);

            Assert.False(_passed);
            Assert.Single(_engine.Calls, c => c.Name == "StartLoopbackTest");
        }

        [Fact]
        public void AQosReportIsLoggedAsPassedOrFailedAndAnUnreadableOneCountsAsFailed()
        {
            _test.StartLoopbackTest(5000, false);
            _test.OnQosReport("{\"result\":true,\"avgRttMs\":12.5}");
            // Text that is not JSON is logged as a failed result, and no exception escapes.
            _test.OnQosReport("not json");

            Assert.Equal(C9LoopbackTestType.ProcessQosTest, _engine.Calls.Single(c => c.Name == "StartLoopbackTest").Args[0]);
            Assert.Contains(_log.Calls, c => c.Name == "Info" && ((string)c.Args[0]).Contains("result='Passed'") && ((string)c.Args[0]).Contains("AvgRttMs='12.5'"));
            Assert.Contains(_log.Calls, c => c.Name == "Error" && ((string)c.Args[0]).Contains("result=FAILED'"));
            // In this QoS run neither report calls OnComplete.
            Assert.Null(_passed);
        }
    }
}
