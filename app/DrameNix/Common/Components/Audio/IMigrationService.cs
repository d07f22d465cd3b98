namespace DrameNix.Common.Components.Audio
{
    /// <summary>
    /// Moves single-handset audio settings into the dual-handset layout.
    /// </summary>
    public interface IMigrationService
    {
        //Single to dual audio hs migration
        void MergeSingleHandsetToDualHandset();
    }
}
