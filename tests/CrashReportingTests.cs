/*
 * Checks what RayGunLogger writes to standard error for plain exceptions, user ratings and
 * smartcard SDK errors. Each test calls RayGunLogger.Init first, because the tag in later reports
 * follows the platform given there. Report swaps Console.Error only around the action, so the
 * captured text holds just that call's report.
 */
using System;
using System.IO;
using RPL.SmartcardSDK.Public;
using WindowsClientBRARIVEL.Services.Utils;
using Xunit;

namespace WindowsClientBRARIVEL.Tests
{
    public class CrashReportingTests
    {
        /// <summary>
        /// What the Raygun stand-in writes to standard error while the action runs.
        /// </summary>
        private static string Report(Action action)
        {
            // The previous writer is kept so the finally block can restore it even when the action
            // throws; without that, later output from the runner would go into this StringWriter.
            var original = Console.Error;
            var error = new StringWriter();
            Console.SetError(error);
            try { action(); }
            finally { Console.SetError(original); }
            return error.ToString();
        }

        [Fact]
        public void SendReportsTheExceptionWithThePlatformTagStationAndMessage()
        {
            // A platform name passed to Init becomes the tag; the second Init below passes null,
            // and the tag falls back to Card Reader with an empty data section.
            RayGunLogger.Init("key", "Kiosk");
            var report = Report(() => RayGunLogger.Send(new InvalidOperationException("boom"), "Please retry"));

            Assert.Contains("System.InvalidOperationException: boom", report);
            Assert.Contains("tags: Kiosk |", report);
            Assert.Contains("data: MessageToCaller=Please retry |", report);
            Assert.Contains("user: station-7 (anonymous)", report);
            Assert.Contains("version: 1.0.0", report);

            RayGunLogger.Init("key", null);
            report = Report(() => RayGunLogger.Send(new Exception("no message")));
            Assert.Contains("tags: Card Reader | data:  |", report);
        }

        [Fact]
        public void LogUserRatingReportsAUserRatingExceptionWithTheScore()
        {
            RayGunLogger.Init("key", null);
            var report = Report(() => RayGunLogger.LogUserRating(4));

            Assert.Contains(typeof(UserRatingException).FullName + ": User rating: 4", report);
            Assert.Contains("data: Score=4 |", report);
        }

        [Fact]
        public void SendSdkErrorBuildsASmartcardClientExceptionFromTheError()
        {
            RayGunLogger.Init("key", null);
            var name = typeof(SmartcardClientException).FullName;

            // With an inner exception, the message joins ErrorType and the exception's message,
            // and the reported inner is the exception's own inner TimeoutException.
            var withInner = Report(() => RayGunLogger.Send(new SmartcardClientError { ErrorType = "ReaderTimeout", Exception = new Exception("no card", new TimeoutException("5s")) }));
            Assert.Contains(name + ": ReaderTimeout: no card | inner: System.TimeoutException: 5s |", withInner);
            Assert.Contains("data: ErrorType=ReaderTimeout, ExceptionMessage=no card |", withInner);

            // Without an inner exception, the message is ErrorType alone and the SDK's exception
            // itself becomes the inner one.
            var plain = Report(() => RayGunLogger.Send(new SmartcardClientError { ErrorType = "ReaderTimeout", Exception = new Exception("no card") }));
            Assert.Contains(name + ": ReaderTimeout | inner: System.Exception: no card |", plain);

            // A null error still yields a report, with a fixed message, an empty inner section and
            // no data.
            var none = Report(() => RayGunLogger.Send((SmartcardClientError)null));
            Assert.Contains(name + ": Smartcard Sdk Error: Error details unavailable. | inner:  | tags: Card Reader | data:  |", none);
        }
    }
}
