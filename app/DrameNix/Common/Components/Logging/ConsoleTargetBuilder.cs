/*
 * Wraps one NLog console target and sets its properties through chained calls, each returning the
 * same builder; Build from the base class hands back that same target object.
 */
using System.Text;
using NLog.Layouts;

namespace DrameNix.Common.Components.Logging;

internal class ConsoleTargetBuilder : TargetBuilder
{
    public ConsoleTargetBuilder() : base(new NLog.Targets.ConsoleTarget())
    {
    }

    public ConsoleTargetBuilder(string name) : base(new NLog.Targets.ConsoleTarget(name))
    {
    }

    /// <summary>
    /// The value goes into the base builder's stored name, not onto the console target; the
    /// declared return type stays TargetBuilder, so a cast is needed to keep chaining the console
    /// setters.
    /// </summary>
    public override TargetBuilder Name(string name)
    {
        return (ConsoleTargetBuilder) base.Name(name);
    }

    public ConsoleTargetBuilder DetectConsoleAvailable(bool value = true)
    {
        ((NLog.Targets.ConsoleTarget)Target).DetectConsoleAvailable = value;
        return this;
    }

    public ConsoleTargetBuilder Encoding(Encoding encoding)
    {
        ((NLog.Targets.ConsoleTarget)Target).Encoding = encoding;
        return this;

    }

    public ConsoleTargetBuilder StdErr(bool value = true)
    {
        ((NLog.Targets.ConsoleTarget)Target).StdErr = value;
        return this;
    }

    public ConsoleTargetBuilder Footer(Layout value)
    {
        ((NLog.Targets.ConsoleTarget)Target).Footer = value;
        return this;
    }

    public ConsoleTargetBuilder Header(Layout value)
    {
        ((NLog.Targets.ConsoleTarget)Target).Header = value;
        return this;
    }

    public ConsoleTargetBuilder Layout(Layout value)
    {
        ((NLog.Targets.ConsoleTarget)Target).Layout = value;
        return this;
    }
}
