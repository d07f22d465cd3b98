/*
 * Plain data holder: an integer Id plus ArType, ArSource and Notes strings, with no behaviour.
 */
namespace DrameNix.Common.Components.ActivityRecord
{
    public class ActivityRecordEntity
    {
        public int Id { get; set; }

        public string ArType { get; set; }
        public string ArSource { get; set; }
        public string Notes { get; set; }
    }
}
