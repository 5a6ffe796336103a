/*
 * Tests BasicLogger's forwarding to added loggers, using Recorder, which keeps only the
 * FunctionalPart of each call. Create makes a logger writing under the temp folder at Debug level,
 * enabled or not, and adds one Recorder to it.
 */
using BravaTia.Shared.DI;
using BravaTia.Shared.DIDependencies.Logging;
using BravaTia.Shared.Logging;
using Xunit;

namespace Libraries.Tests.Shared;

public class BasicLoggerTests
{
    /// <summary>
    /// Implements every ILogger method by recording the part, so the count and order of forwarded
    /// calls can be compared.
    /// </summary>
    private class Recorder : ILogger
    {
        public List<FunctionalPart> Parts { get; } = new();
        public void AddLogger(ILogger logger) { }
        public void Verbose(FunctionalPart p, string m, params object[] v) => Parts.Add(p);
        public void Debug(FunctionalPart p, string m, params object[] v) => Parts.Add(p);
        public void Info(FunctionalPart p, string m, params object[] v) => Parts.Add(p);
        public void Warning(FunctionalPart p, string m, params object[] v) => Parts.Add(p);
        public void Warning(Exception ex, FunctionalPart p, string m, params object[] v) => Parts.Add(p);
        public void Error(FunctionalPart p, string m, params object[] v) => Parts.Add(p);
        public void Error(Exception ex, FunctionalPart p, string m, params object[] v) => Parts.Add(p);
    }

    private static (BasicLogger, Recorder) Create(bool enabled)
    {
        var logger = new BasicLogger(Path.Combine(Path.GetTempPath(), "libtests", "log"), false, false, "Debug", enabled);
        var recorder = new Recorder();
        logger.AddLogger(recorder);
        return (logger, recorder);
    }

    [Fact]
    public void EveryAreaPassesTheFilterAndReachesCustomLoggers()
    {
        var (logger, recorder) = Create(true);
        var parts = Enum.GetValues<FunctionalPart>();
        foreach (var part in parts)
            logger.Error(new Exception("x"), part, "message {0}", 1);
        // Every FunctionalPart value must arrive exactly once and in enum order, so no area is
        // filtered out at Error level.
        Assert.Equal(parts, recorder.Parts);
    }

    [Fact]
    public void DisabledLoggerForwardsNothing()
    {
        var (logger, recorder) = Create(false);
        logger.Info(FunctionalPart.General, "message");
        // With the logger disabled, even an Info call reaches no added logger.
        Assert.Empty(recorder.Parts);
    }

    [Fact]
    public void SameLoggerCannotBeAddedTwice()
    {
        var (logger, recorder) = Create(true);
        Assert.Throws<ArgumentException>(() => logger.AddLogger(recorder));
    }
}
