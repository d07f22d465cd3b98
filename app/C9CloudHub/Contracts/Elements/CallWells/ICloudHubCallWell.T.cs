/*
 * Adds a typed underlying call well item. T is covariant (out), so a well of a derived item type
 * is assignable to one of its base type.
 */
namespace C9CloudHub.Contracts.Elements.CallWells
{
    public interface ICloudHubCallWell<out T> : ICloudHubCallWell where T : DrameNix.Common.CallWell.ICallWellItem
    {
        T Underlying { get; }
    }
}
