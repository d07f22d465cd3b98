/*
 * Covers notification settings: busy ring type and tone, the Dicm notifications switch, the
 * activity indicator delay, and a preview button. The list getters return the available choices as
 * strings.
 */
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface INotificationsSettingsPage
    {
        void Close();
        void SelectBusyRingType(string busyRingType);
        string GetSelectedBusyRingType();
        IList<string> GetBusyRingToneList();
        string GetSelectedBusyRingTone();
        void SetBusyRingTone(string ringTone);
        
        /// <summary>
        /// enabled defaults to true, so a call with no argument passes true.
        /// </summary>
        void SetDicmNotificationsEnabled(bool enabled = true);
        bool GetDicmNotificationsEnabled();
        IList<string> GetActivityIndicatorDelayList();
        string GetSelectedActivityIndicatorDelay();
        void SetActivityIndicatorDelay(string delayText);
        void ClickPreview();
    }
}
