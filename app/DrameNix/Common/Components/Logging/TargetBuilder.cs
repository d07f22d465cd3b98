/*
 * Base for the target builders: it holds the wrapped target that subclasses configure, and a
 * stored name that only the factory methods read when creating a new file or console builder.
 */
namespace DrameNix.Common.Components.Logging;

internal class TargetBuilder
{
    private string _name;
    protected NLog.Targets.Target Target;

    public TargetBuilder(NLog.Targets.Target target)
    {
        Target = target;
    }
        
    public TargetBuilder()
    {
    }

    public TargetBuilder(string name)
    {
        _name = name;
    }

    public virtual TargetBuilder Name(string name)
    {
        _name = name;
        return this;
    }
        
    public FileTargetBuilder FileTarget()
    {
        // A null or empty stored name creates an unnamed target; FileTarget(string) below ignores
        // the stored name.
        if (string.IsNullOrEmpty(_name))
        {
            return new FileTargetBuilder();
        }
        
        return new FileTargetBuilder(_name);
    }
        
    public FileTargetBuilder FileTarget(string name)
    {
        return new FileTargetBuilder(name);
    }
        
    public ConsoleTargetBuilder ConsoleTarget()
    {
        if (string.IsNullOrEmpty(_name))
        {
            return new ConsoleTargetBuilder();
        }
        
        return new ConsoleTargetBuilder(_name);
    }

    public virtual NLog.Targets.Target Build()
    {
        return Target;
    }
}
