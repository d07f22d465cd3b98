using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using System;
using System.Linq;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Shared logic for the audio device panels; concrete panels only pass their window and root
    /// element through.
    /// </summary>
    public class DevicePanelSuper : DevicePanelBase, IDevicePanelSuper
    {
        protected DevicePanelSuper(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        /// <summary>
        /// Method to get the Input Device
        /// </summary>
        /// <returns>Returns the text of the corresponding selected Input Device </returns>
        public string GetInputDevice()
        {
            var inputComboBoxList = GetInputComboBox();

            // An empty selection returns an empty string instead of letting GetSelectedItem fail
            // on a combo box with nothing chosen.
            if (!inputComboBoxList.GetSelectedItems().Any())
            {
                return string.Empty;
            }

            return inputComboBoxList.GetSelectedItem().Name;
        }

        /// <summary>
        /// Method to get the list fo Input Devices
        /// </summary>
        /// <returns>Returns the Input Devices list</returns>
        public List<string> GetInputDeviceList()
        {
            var inputComboBoxList = GetInputComboBox();
            // The original state is captured first so the box is only collapsed again if this
            // method expanded it.
            var isCollapsed = inputComboBoxList.IsCollapsed;
            if(isCollapsed )
            {
                //Expand the comboBox so that the whole item list collection is being added
                inputComboBoxList.Expand();
            }


            // Items are read while expanded so the whole list is collected, not just what the
            // collapsed box exposes.
            var inputDeviceList = inputComboBoxList.GetItems().Select(el => el.Name).ToList();
            // An empty list is treated as a failure, so callers can rely on getting at least one
            // device name.
            if( !inputDeviceList.Any())
            {
                throw new Exception($"Could not collect list of available Input Devices");
            }
            
            // Collapse is skipped if the box already closed by itself, since collapsing it again
            // would act on a closed control.
            if (isCollapsed && inputComboBoxList.IsExpanded)
            {
                inputComboBoxList.Collapse();
            }

            return inputDeviceList;
        }

        /// <summary>
        /// Method to set an Input Device
        /// </summary>
        /// <param name="inputDevice"></param>
        public void SetInputDevice(string inputDevice)
        {
            var inputDeviceComboBox = GetInputComboBox();
            bool isCollapsed = inputDeviceComboBox.IsCollapsed;

            if (isCollapsed)
            {
                inputDeviceComboBox.Expand();
            }

            // Any selection failure is rethrown with the device name, which hides the inner
            // exception.
            try
            {
                inputDeviceComboBox.SelectItemByName(inputDevice);
            }
            catch (Exception)
            {
                throw new Exception($"Could not identify the Input Device \"{inputDevice}\" " +
                    $"in the combobox list.");
            }

            finally
            {
                if (isCollapsed && inputDeviceComboBox.IsExpanded)
                {
                    inputDeviceComboBox.Collapse();
                }
            }
        }

        /// <summary>
        /// Method to get the Output Device
        /// </summary>
        /// <returns>Returns the text of the corresponding selected Output Device</returns>
        public string GetOutputDevice()
        {
            var outputComboBoxList = GetOutputComboBox();
            if (!outputComboBoxList.GetSelectedItems().Any())
            {
                return string.Empty;
            }

            return outputComboBoxList.GetSelectedItem().Name;
        }

        /// <summary>
        /// Method to get the list of Output Devices
        /// </summary>
        /// <returns>Returns the Output Devices list</returns>
        public List<string> GetOutputDeviceList()
        {
            var outputComboBoxList = GetOutputComboBox();
            var isCollapsed = outputComboBoxList.IsCollapsed;
            if (isCollapsed)
            {
                //Expand the comboBox so that the whole item list collection is being added
                outputComboBoxList.Expand();
            }

            // Unlike the input list, names come through GetItemsToString here.
            var outputDeviceList = outputComboBoxList.GetItemsToString(el => el.Name).ToList();
            if( !outputDeviceList.Any())
            {
                throw new Exception($"Could not collect list of available Output Devices");
            }

            // This collapses without checking IsExpanded, unlike the other methods here.
            if (isCollapsed)
            {
                //Collapses the comboBox after collected all the items name
                outputComboBoxList.Collapse();
            }
            return outputDeviceList;
        }

        /// <summary>
        /// Method to set a Output Device
        /// </summary>
        /// <param name="outputDevice"></param>
        public void SetOutputDevice(string outputDevice)
        {
            var outputDeviceComboBox = GetOutputComboBox();

            var isCollapsed = outputDeviceComboBox.IsCollapsed;
            if (isCollapsed)
            {
                outputDeviceComboBox.Expand();
            }
            try
            {
                outputDeviceComboBox.SelectItemByName(outputDevice);
            }
            catch (Exception)
            {
                throw new Exception($"Could not identify the Output Device \"{outputDevice}\"" +
                    $"in the combobox list.");
            }
            finally
            {
                if (isCollapsed && outputDeviceComboBox.IsExpanded)
                {
                    outputDeviceComboBox.Collapse();
                }
            }
        }

        /// <summary>
        /// Method to get the  noise suppression level
        /// </summary>
        /// <returns>Returns the name of the selected level</returns>
        public string GetNoiseSuppressionLevel()
        {
            // No empty-selection guard here, unlike the device getters.
            return GetNoiseSuppressionComboBoxList().GetSelectedItem().Name;
        }

       
        /// <summary>
        /// Method to list the noise suppression levels
        /// </summary>
        /// <returns>Returns the list of the noise suppression levels</returns>
        public List<string> GetListNoiseSuppressionLevels()
        {
            // This reads items without expanding the box first.
            var noiseSuppressionLevelList = GetNoiseSuppressionComboBoxList().GetItems().Select(ns => ns.Name).ToList();
            if(!noiseSuppressionLevelList.Any())
            {
                throw new Exception($"Could not collect list of available Noise Suppression Levels");
            }
            return noiseSuppressionLevelList;
        }

        /// <summary>
        /// Method to set an noise suppression level
        /// </summary>
        /// <param name="noiseLevel"></param>
        public void SetNoiseSuppressionLevel(string noiseLevel)
        {
            var noiseSuppressionComboBox = GetNoiseSuppressionComboBoxList();
            var isCollapsed = noiseSuppressionComboBox.IsCollapsed;
            // Rereads IsCollapsed, but the finally block uses the captured value.
            if (noiseSuppressionComboBox.IsCollapsed)
            {
                noiseSuppressionComboBox.Expand();
            }

            try
            {
                noiseSuppressionComboBox.SelectItemByName(noiseLevel);
            }
            catch (Exception)
            {
                throw new Exception($"Could not identify the Noise level \"{noiseLevel}\"" +
                    $" in the combobox list.");
            }

            finally
            {
                if (isCollapsed && noiseSuppressionComboBox.IsExpanded)
                {
                    noiseSuppressionComboBox.Collapse();
                }
            }
        }

        /// <summary>
        /// Method to get the noise suppression level half description
        /// </summary>
        /// <returns>Returns the noise level half description</returns>
        public string GetNoiseSuppressionLevelDescription()
        {
            return GetNoiseSuppressionDescriptionTextElement().Text;
        }

        //Method to click the Play audio button
        public void ClickAudioPlayBack()
        {
            GetAudioPlaybackButton().Click();
        }

        //Method to get the Mic volume
        public int GetMicVolume()
        {
            // A non-numeric label yields 0 because TryParse sets the out value to 0 on failure,
            // and its result is ignored.
            var result = int.TryParse(GetMicVolumeText().Text, out int micVolume);
            return micVolume;
        }

        //Method to adjust the Mic volume
        public void AdjustMicVolume(int level)
        {
            // The level is passed to the slider unchanged; range limits are left to the slider.
            GetMicVolumeSlider().SetValue(level);
        }      
    }
}
