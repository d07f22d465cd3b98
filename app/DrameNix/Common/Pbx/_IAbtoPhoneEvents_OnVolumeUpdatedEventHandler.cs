/*
 * Signature for OnVolumeUpdated: an int IsMicrophone flag and an int level.
 */
namespace DrameNix.Common.Pbx
{
    public delegate void _IAbtoPhoneEvents_OnVolumeUpdatedEventHandler(
    int IsMicrophone, int level);
}
